// Stands in for the game server's side of the tutorial: the guide's funnel events
// (tos_player_log_event), kept per role in the order they come.
using System.Collections.Generic;

public partial class Role
{
    /// <summary>The tutorial steps the role reported, by event id.</summary>
    public readonly List<int> LogEvents = new List<int>();
}

public partial class Game
{
    void LogEvent(Session s, tos_player_log_event m)
    {
        s.Role.LogEvents.Add(m.event_id);
        GameServer.Log("log event " + m.event_id + ": " + s);
    }
}
