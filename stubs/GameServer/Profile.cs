// Stands in for the game server's player profile: a role's data and career as others view it
// (toc_player_view_player), the change of icon (an owned ConfigRoleIcon entry) and the rename (it
// takes a rename card from the bag).
using System.Collections.Generic;
using System.Linq;
using Logic;

public partial class Role
{
    /// <summary>The role's career per game mode and season (each settled match adds to it, Fighting.cs).</summary>
    public readonly List<CareerData> Careers = new List<CareerData>();
}

public partial class Game
{
    void ViewPlayer(Session s, long id)
    {
        Role o = Roles.FirstOrDefault(x => x.Id == id);
        if (o == null)
        {
            Error(s, "player", "view_player", "玩家不存在", 1);
            return;
        }
        RoleData d = o.Data;
        s.Send(new toc_player_view_player
        {
            playerid = o.Id, name = d.name, icon = d.icon, sex = d.sex, level = d.level, exp = d.exp, vip_level = d.vip_level,
            careerDatas = o.Careers.ToArray(),
            rank_killer = (uint)d.grade_killer, rank_survivor = (uint)d.grade_survivor,
            rank_killer_top = (uint)d.grade_killer_top, rank_survivor_top = (uint)d.grade_survivor_top,
            rank_killer_king = (uint)d.rank_killer_king, rank_survivor_king = (uint)d.rank_survivor_king,
        });
    }

    /// <summary>An icon the player may use whose item the role holds for good, as PanelChangeHead
    /// offers it.</summary>
    void SetIcon(Session s, Role r, int icon)
    {
        ConfigRoleIconLine line;
        if (!ConfigMgr.GetTextCfg<ConfigRoleIcon>().TryGet(icon, out line) || !line.CanPlayerUse
            || !r.Items.Any(i => i.item_id == line.ItemId && i.time_limit == 0))
        {
            Error(s, "player", "set_icon", "未获得该头像", 1);
            return;
        }
        r.Data.icon = icon;
        s.Send(new toc_player_set_icon { icon = icon });
    }

    /// <summary>The new name is checked as a new role's is, and a rename card is used up.</summary>
    void Rename(Session s, Role r, string name)
    {
        name = (name ?? "").Trim();
        ItemBag card = r.Items.FirstOrDefault(i => i.item_cnt > 0 && ItemDataManager.GetItem(i.item_id)?.SubType == "RENAMECARD");
        string refusal = name.Length == 0 ? "名字不能为空"
            : name.Length > MaxNameLength ? "名字不能多于12个字"
            : Roles.Any(o => o.Data.name == name) ? "名字已被使用"
            : card == null ? "没有改名卡" : null;
        if (refusal != null)
        {
            Error(s, "player", "rename", refusal, 1);
            s.Send(new toc_player_rename { success = false, name = r.Data.name });
            return;
        }
        card.item_cnt--;
        if (card.item_cnt == 0)
            r.Items.Remove(card);
        PushItem(r, card);
        r.Data.name = name;
        s.Send(new toc_player_rename { success = true, name = name });
    }
}
