// Stands in for the game server's events and redeem codes: each role's task events of the client's
// ConfigEventList (the "login" target counts the days the role entered the game), their rewards taken
// up to the row's RewardTimes (by hand or by mail, as RewardWay says), and the redeem codes of
// ServerData, each sending its gift by mail once to a role.
using System.Collections.Generic;
using System.Linq;

public partial class Role
{
    /// <summary>The days (local dates) on which the role entered the game.</summary>
    public readonly HashSet<System.DateTime> LoginDays = new HashSet<System.DateTime>();
    /// <summary>The redeem codes the role has used.</summary>
    public readonly HashSet<string> UsedCodes = new HashSet<string>();
}

public partial class Game
{
    /// <summary>Counts today as a login day and brings the role's login events up to date (called
    /// as the role enters, before its events go out).</summary>
    static void CountLogin(Role r)
    {
        r.LoginDays.Add(LocalToday);
        foreach (ConfigEventListLine line in Logic.ConfigMgr.GetTextCfg<ConfigEventList>().All.Where(l => l.EventType == "task" && l.Target == "login"))
        {
            p_player_event e = r.Events.FirstOrDefault(o => o.id == line.Id);
            if (e == null)
                r.Events.Add(e = new p_player_event { id = line.Id, open = true, total = int.Parse(line.TargetParam) });
            e.progress = System.Math.Min(r.LoginDays.Count, e.total);
        }
    }

    void TakeEventReward(Session s, Role r, int eventId)
    {
        p_player_event e = r.Events.FirstOrDefault(o => o.id == eventId);
        ConfigEventListLine line;
        if (e == null || !Logic.ConfigMgr.GetTextCfg<ConfigEventList>().TryGet(eventId, out line) || !e.open || e.progress < e.total || e.reward >= line.RewardTimes)
        {
            Error(s, "player", "take_event_reward", "奖励不可领取", 1);
            return;
        }
        e.reward++;
        if (line.RewardWay == "mail")
            SendMail(r, new Mail { from_name = "系统", title = line.Name, content = "活动奖励，请查收。", attachment = RewardItems(line.RewardId) });
        else
            GrantReward(r, line.RewardId);
        s.Send(new toc_player_event_list { list = new[] { e } });
        s.Send(new toc_player_take_event_reward { event_id = eventId });
    }

    /// <summary>A redeem code of ServerData sends its gift by mail, once a role.</summary>
    void UseExchangeCode(Session s, Role r, string code)
    {
        code = (code ?? "").Trim();
        Attachment[] gift;
        string refusal = !ServerData.RedeemCodes.TryGetValue(code, out gift) ? "兑换码无效" : r.UsedCodes.Contains(code) ? "兑换码已使用" : null;
        if (refusal != null)
        {
            Error(s, "player", "use_exchange_code", refusal, 1);
            return;
        }
        r.UsedCodes.Add(code);
        SendMail(r, new Mail { from_name = "系统", title = "兑换码礼包", content = "兑换码 " + code + " 的礼包，请查收。", attachment = gift.Select(a => new Attachment { item_id = a.item_id, item_cnt = a.item_cnt, days = a.days }).ToArray() });
        s.Send(new toc_player_use_exchange_code { exchange_code = code });
    }
}
