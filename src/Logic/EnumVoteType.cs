namespace Logic
{
    /// <summary>
    /// A player's vote on a surrender; None until the player has voted.
    /// </summary>
    enum EnumVoteType
    {
        None,
        Agree,
        Reject,
    }
}
