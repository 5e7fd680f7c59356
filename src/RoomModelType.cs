/// <summary>
/// What a custom-room selection entry picks: a game rule or a map.
/// </summary>
public enum RoomModelType
{
    Model,
    Map,
}
