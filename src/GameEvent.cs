/// <summary>
/// Names of GameDispatcher events that are referred to by constant.
/// </summary>
public static class GameEvent
{
    public const string UI_EVENT_DATA_UPDATE = "UI_EVENT_DATA_UPDATE";
    public const string UI_UPDATE_ROOM = "UI_UPDATE_ROOM";
}
