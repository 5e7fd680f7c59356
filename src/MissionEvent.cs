/// <summary>
/// Mission.EVENT: 0 marks an ordinary mission, any other value an event mission.
/// </summary>
public enum MissionEvent
{
    Normal = 0,
}
