namespace Logic
{
    /// <summary>
    /// An actor's current action (Actor.ActionBase implements it).
    /// </summary>
    interface IAction
    {
        void Stop();
        string ActionMethodName { get; }
        double StartTime { get; }
        double EndTime { get; }
    }
}
