namespace Logic
{
    /// <summary>
    /// Camp of an actor, as ConfigActorLine.Camp holds it: 1 is the killer, 2 a survivor.
    /// </summary>
    enum CAMP
    {
        Killer = 1,
        Survivor = 2,
    }
}
