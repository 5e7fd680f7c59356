// Stands in for the game server's Lua operations: the operator's fix code (ServerData.FixCode)
// goes to each role in toc_player_server_value as it enters and to every role online when the
// operator changes it; Lua the operator types at the console runs on every client online
// (toc_player_exe_lua), and each client's answer (tos_player_exe_lua) is logged and kept.
using System.Collections.Generic;
using System.Linq;
using Thrift.Protocol;

public partial class Role
{
    /// <summary>The client's answers to the operator's Lua: "id ok msg".</summary>
    public readonly List<string> LuaAnswers = new List<string>();
}

public partial class Game
{
    int mNextLuaId;

    static toc_player_server_value ServerValue() => new toc_player_server_value { dict = CDict.Single("fix_code", ServerData.FixCode) };

    /// <summary>An operator's console line: "lua CODE" runs CODE on every client online, "fix CODE"
    /// makes CODE the fix code and sends it to them; false for any other line.</summary>
    public bool Command(string line)
    {
        string[] a = line.Trim().Split(new[] { ' ' }, 2);
        string arg = a.Length > 1 ? a[1] : "";
        var online = mServer.Sessions.Where(s => s.Role != null && s.Socket != null).ToList();
        switch (a[0])
        {
            case "lua":
                int id = ++mNextLuaId;
                foreach (Session s in online)
                    s.Send(new toc_player_exe_lua { id = id, code = arg });
                GameServer.Log("lua " + id + " sent to " + online.Count + " role(s)");
                break;
            case "fix":
                ServerData.FixCode = arg;
                foreach (Session s in online)
                    s.Send(ServerValue());
                GameServer.Log("fix code sent to " + online.Count + " role(s)");
                break;
            default:
                return false;
        }
        return true;
    }

    void LuaAnswer(Session s, tos_player_exe_lua m)
    {
        string answer = m.id + " " + (m.ok ? "ok" : "error") + " " + m.msg;
        s.Role.LuaAnswers.Add(answer);
        GameServer.Log("lua answer from " + s + ": " + answer);
    }
}
