// Stands in for the game server's chat: tos_player_chat relayed as toc_player_chat_msg to the
// players of its channel (world: every role online, from ConfigMisc world_chat_lvl and once in
// world_chat_cd seconds; private: the partner, or kept for the partner's next login while it is
// away, until its client confirms it read them; room, team, match: the roles the matchmaker puts
// together).
using System.Collections.Generic;
using System.Linq;
using Logic;

public partial class Role
{
    /// <summary>When the role last spoke on the world channel.</summary>
    public int LastWorldChat;
}

public partial class Game
{
    /// <summary>The roles of the role's room, team or match for that channel, the role included;
    /// none while it is in none. The matchmaker's part.</summary>
    partial void ChannelRoles(Role r, CHAT_CHANNEL channel, List<Role> roles);

    void Chat(Session s, Role r, tos_player_chat m)
    {
        RoleData d = r.Data;
        var info = new ChatPlayerInfo { name = d.name, icon = d.icon, level = d.level, rank = (uint)System.Math.Max(d.grade_killer, d.grade_survivor), rank_king = (uint)System.Math.Max(d.rank_killer_king, d.rank_survivor_king) };
        var msg = new toc_player_chat_msg { channel = m.channel, from = r.Id, msg = m.msg, info = info, other_info = m.other_info };
        var channel = (CHAT_CHANNEL)m.channel;
        if (channel == CHAT_CHANNEL.CC_LOCALSERVER)
        {
            var misc = ConfigMgr.GetTextCfg<ConfigMisc>();
            int level = misc["world_chat_lvl"].ValueInt;
            string refusal = d.level < level ? "Lv." + level + "开启世界频道发言"
                : Now - r.LastWorldChat < misc["world_chat_cd"].ValueInt ? "发言太快，请稍后再试" : null;
            if (refusal != null)
            {
                Error(s, "player", "chat", refusal, 1);
                return;
            }
            r.LastWorldChat = Now;
            foreach (Role o in Roles.Where(Online).ToList())
                Push(o, msg);
        }
        else if (channel == CHAT_CHANNEL.CC_FRIEND)
        {
            Role to = Roles.FirstOrDefault(o => o.Id == m.playerid);
            if (to == null || to == r)
            {
                Error(s, "player", "chat", "玩家不存在", 2);
                return;
            }
            if (Online(to))
                Push(to, msg);
            else
                to.OfflineChat.Add(new toc_player_offline_chat_msg.OfflineMsg { channel = m.channel, from = r.Id, msg = m.msg, time = Now, info = info, other_info = m.other_info });
        }
        else
        {
            var roles = new List<Role>();
            ChannelRoles(r, channel, roles);
            if (roles.Count == 0)
            {
                Error(s, "player", "chat", "不在该频道中", 3);
                return;
            }
            foreach (Role o in roles)
                Push(o, msg);
        }
    }

    /// <summary>The client read the messages that this sender left while it was away.</summary>
    static void ConfirmOfflineMsg(Role r, long from) => r.OfflineChat.RemoveAll(o => o.from == from);
}
