namespace Logic
{
    /// <summary>
    /// A scored behaviour; the value is the Id of its BehaviorScore row and indexes
    /// ActorBehaviourScore's per-item arrays (below 58). None is what an unknown trigger maps to.
    /// </summary>
    enum BehaviourScore
    {
        None,
        FindEnemy,
        BeFound,
        LockEnemy,
        LockedEnemyDie,
        FallEnemyDie,
        StartTrack,
        BeTracked,
        Follow,
        Flee,
        RunAway,
        ShakeOff,
        Damage,
        OnDamaged,
        CatchingDamage,
        Catch,
        WoodHit,
        DestroyWood,
        FindFireworksMachine,
        RepairSuccess,
        RepairPerfect,
        BreakFireworksMachine,
        BreakSuccess,
        BreakPerfect,
        BreakRocket,
        CureSuccess,
        CurePerfect,
        CureFailure,
        SaveSuccess,
        GateOpen,
        OpenGate,
        AcrossExitHole,
        LastSurvival,
    }

    /// <summary>
    /// The kind a behaviour scores for; 1 to 9 index the per-type arrays, and FightMisc holds
    /// each one's cap as "Score&lt;Type&gt;Max".
    /// </summary>
    enum BehaviourScoreType
    {
        None,
        Order,
        Exploration,
        Assistance,
        Courage,
        Brutaity,
        Break,
        Hunter,
        Sacrifice,
        Hide,
    }

    /// <summary>
    /// The score one behaviour added, carried by the CreditAdd event.
    /// </summary>
    class BehaviourScoreStruct
    {
        public BehaviourScore cfgId;
        public int addScore;
    }
}
