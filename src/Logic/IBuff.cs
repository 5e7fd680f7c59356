namespace Logic
{
    /// <summary>
    /// A buff on an actor as the UI reads it (Actor.ActorBuff implements it).
    /// </summary>
    interface IBuff
    {
        ConfigBuffLine Cfg { get; }
        bool Enabled { get; }
        double RestTime { get; }
        double RestProgress { get; }
        double RestAutoCastTime { get; }
    }
}
