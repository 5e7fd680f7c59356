// Stands in for the game server's side of a match on the battle server: it sends a role into its
// fight (toc_player_enter_battle with the relay's address and the role's token), takes the frame
// rate the client reports, answers whether the fight is over, and pays a match's result once when
// the client settles it (coins and experience by win or loss, applied to the role).
using System.Linq;
using Logic;

public partial class Role
{
    /// <summary>The fight the role plays and has not settled yet, or null.</summary>
    internal Fight Fight;
    /// <summary>The frame rate the client last reported in a fight.</summary>
    public int FightFrameRate;
}

public partial class Game
{
    /// <summary>Sends the role into the fight where it plays (its fighter's PlayerId is the role's
    /// id), at the battle server on this machine.</summary>
    internal void EnterBattle(Role r, Fight fight)
    {
        Fighter f = fight.Fighters.Single(p => p.PlayerId == r.Id);
        r.Fight = fight;
        Push(r, new toc_player_enter_battle { ip = "127.0.0.1", port = mServer.Port, token = f.Token });
    }

    void CheckFight(Session s, Role r)
    {
        s.Send(new toc_player_check_fight { fight_over = r.Fight == null || r.Fight.Ended });
    }

    /// <summary>The client's result of its match, paid once: coins and experience by win or loss
    /// (ServerData), levels by ConfigRoleLevel's NeedExp; the fight ends when its last player has
    /// settled.</summary>
    void Settle(Session s, Role r, tos_fight_settle m)
    {
        Fight fight = r.Fight;
        if (fight == null)
        {
            Error(s, "fight", "settle", "没有要结算的战斗", 1);
            return;
        }
        r.Fight = null;
        bool win = m.win_lose == 1;
        HeroData hero = r.Heroes.FirstOrDefault(h => h.heroid == m.heroid);
        var reply = new toc_fight_settle
        {
            playerid = r.Id, heroid = m.heroid,
            coin = win ? ServerData.SettleWinCoin : ServerData.SettleLoseCoin,
            exp = win ? ServerData.SettleWinExp : ServerData.SettleLoseExp,
            old_level = r.Data.level, old_exp = r.Data.exp,
            hero_old_level = hero?.level ?? 0, hero_new_level = hero?.level ?? 0,
        };
        Grant(r, new[] { new Attachment { item_id = (int)EnumMoneyType.coin, item_cnt = reply.coin } }, false);
        r.Data.exp += reply.exp;
        var levels = ConfigMgr.GetTextCfg<ConfigRoleLevel>();
        while (levels.Has(r.Data.level) && levels.Has(r.Data.level + 1) && r.Data.exp >= levels[r.Data.level].NeedExp)
        {
            r.Data.exp -= levels[r.Data.level].NeedExp;
            r.Data.level++;
            Push(r, new toc_player_player_attribute { key = "level_up", val = r.Data.level });
        }
        Push(r, new toc_player_player_attribute { key = "add_exp", val = r.Data.exp });
        reply.new_level = r.Data.level;
        reply.new_exp = r.Data.exp;
        s.Send(reply);
        GameServer.Log("settled " + r.Data.name + ": " + (win ? "win" : "loss") + ", coin " + reply.coin + ", exp " + reply.exp);
        if (!Roles.Any(o => o.Fight == fight))
            mServer.Relay.End(fight);
    }
}
