/// <summary>
/// Names of UI events dispatched through GameDispatcher.
/// </summary>
public static class GameEvent
{
    public const string UI_EVENT_DATA_UPDATE = "UI_EVENT_DATA_UPDATE";
    public const string UI_UPDATE_ROOM = "UI_UPDATE_ROOM";
}
