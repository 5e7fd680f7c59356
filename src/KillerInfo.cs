/// <summary>
/// A killer row of the battle room and loading screens.
/// </summary>
public class KillerInfo
{
    public Player playerInfo;
    /// <summary>
    /// Whether the killer's portrait may be shown to this player.
    /// </summary>
    public bool isShow;
}
