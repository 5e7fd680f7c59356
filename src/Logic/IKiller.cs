namespace Logic
{
    /// <summary>
    /// The killer as other objects and the views read it (Killer implements it).
    /// </summary>
    interface IKiller : IActor, IMapObj
    {
        bool Catching { get; }
        bool Stealthing { get; }
        int KillNum { get; }
        KillerStatus Status { get; }
        ISurvivor CatchingSurvivor { get; }
        bool DeadEyeWorking { get; }
        double StealthValue { get; }
        double StealthTweenEndTime { get; }
        double GetFoundValue(ISurvivor survivor);

        // Counts reported with the match result
        int KonckDownNum { get; }
        int BreakMachineNum { get; }
        int LockOnChair { get; }
        int LockOnCellarChair { get; }
        int KillNumAfterAllFireMachinne { get; }
        int DestoryWoodNum { get; }
        int CatchInClosetNum { get; }
        int AlmostDamageNum { get; }
        int HitSurvivorOnRocket { get; }
        int FireBottleHitSurvivorNum { get; }
        int AxeLightHitSurvivorNum { get; }
        int StealthFrameCount { get; }
        int DeadEyeHitSurvivorNum { get; }
    }
}
