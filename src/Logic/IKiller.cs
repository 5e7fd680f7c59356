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
    }
}
