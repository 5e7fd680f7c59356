namespace Logic
{
    /// <summary>
    /// The running match as its players and views drive it (LogicGame implements it).
    /// </summary>
    interface ILogicGame
    {
        void DoCmd(CtrlCmd c);
    }
}
