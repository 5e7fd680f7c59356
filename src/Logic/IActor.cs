namespace Logic
{
    /// <summary>
    /// What other objects and the views read of an actor (Actor implements it).
    /// </summary>
    interface IActor
    {
        bool IsKiller { get; }
        IKiller Killer { get; }
        bool IsSurvivor { get; }
        ISurvivor Survivor { get; }
        IPlayerData Player { get; }
        int TotalScore { get; }
    }
}
