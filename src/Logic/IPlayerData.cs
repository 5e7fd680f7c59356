namespace Logic
{
    /// <summary>
    /// The player behind an actor (Actor.PlayerCtrl implements it).
    /// </summary>
    interface IPlayerData
    {
        int CtrlId { get; }
        long PlayerId { get; }
        string PlayerName { get; }
        int ActorId { get; }
        bool IsAI { get; }
        int InheritId { get; }
        int PlayerLvl { get; }
        int HeroLvl { get; }
        int RoleIcon { get; }
        void SetAITreeName(string name);
    }
}
