// Stands in for the game server's GM side: a role of an account that ServerData names as GM gets,
// as it enters, the list of GM commands this stand-in carries out on its state (toc_player_gm),
// and its tos_player_gm commands are carried out.
using System.Linq;

public partial class Game
{
    /// <summary>The commands carried out here, by group name.</summary>
    static readonly toc_player_gm.gm_def[] GmCommands =
    {
        new toc_player_gm.gm_def { name = "role", cmds = new[] { "level_up" } },
    };

    static bool IsGm(Session s) => ServerData.GmAccounts.Contains(s.Account.Name);

    void SendGmList(Session s)
    {
        if (IsGm(s))
            s.Send(new toc_player_gm { list = GmCommands });
    }

    void Gm(Session s, tos_player_gm m)
    {
        if (!IsGm(s) || !GmCommands.Any(d => d.name == m.name && d.cmds.Contains(m.cmd)))
        {
            Error(s, "player", "gm", "无效的GM命令", 1);
            return;
        }
        // role level_up: the role goes up a level, and its level missions move.
        s.Role.Data.level++;
        s.Send(new toc_player_player_attribute { key = "level_up", val = s.Role.Data.level });
        MissionProgress(s.Role, "level_up", s.Role.Data.level, true);
        GameServer.Log("gm " + m.name + " " + m.cmd + ": " + s);
    }
}
