/// <summary>
/// A team or room invitation (or a team application) waiting behind the one on screen.
/// </summary>
public class InviteInfo
{
    /// <summary>
    /// "invite", "room_invite" or "apply".
    /// </summary>
    public string IType;
    /// <summary>
    /// The message that brought it.
    /// </summary>
    public toc_base protoParams;
    public long playerId;
    /// <summary>
    /// Time.timeSinceLevelLoad at which it expires.
    /// </summary>
    public float time;
}
