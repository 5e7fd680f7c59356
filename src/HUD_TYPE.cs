/// <summary>
/// The kinds of world-anchored HUD items EventNotifyManager pools; it covers the values 0 and 1.
/// </summary>
public enum HUD_TYPE
{
    EVENT_NOTIFY,
    DEADEYE,
}
