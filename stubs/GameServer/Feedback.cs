// Stands in for the game server's player feedback: each tos_player_complain is kept, with who sent
// it and when, for the operator, and shown on the stand-in's console.
using System.Collections.Generic;

/// <summary>One piece of feedback as the client sends it (type 1-6 by viewAdvice's toggles).</summary>
public class Complaint
{
    public long RoleId;
    public int Time;
    public int Type;
    public string Content;
    public string Url;
}

public partial class Game
{
    public readonly List<Complaint> Complaints = new List<Complaint>();

    void Complain(Role r, tos_player_complain m)
    {
        Complaints.Add(new Complaint { RoleId = r.Id, Time = Now, Type = m.complain_type, Content = m.content, Url = m.url });
        GameServer.Log("complaint from " + r.Data.name + " (" + r.Id + "), type " + m.complain_type + ": " + m.content + (string.IsNullOrEmpty(m.url) ? "" : " [" + m.url + "]"));
    }
}
