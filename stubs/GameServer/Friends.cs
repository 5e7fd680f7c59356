// Stands in for the game server's friends: follow and unfollow (the other side is told with
// toc_friend_update_data when online), and the daily gift of coin, sent as a gift mail to the
// friend and limited per day by the client's ConfigMisc limits.
using System.Collections.Generic;
using System.Linq;
using Logic;

public partial class Role
{
    /// <summary>The day (days since 1970, UTC) that the daily gift counts are of.</summary>
    public int GiftDay;
    /// <summary>The roles this role sent a daily gift to on GiftDay.</summary>
    public readonly List<long> GiftedToday = new List<long>();
}

public partial class Game
{
    static int Today => Now / 86400;

    /// <summary>The role's daily gift counts, started again on a new day.</summary>
    static void DailyGifts(Role r)
    {
        if (r.GiftDay == Today)
            return;
        r.GiftDay = Today;
        r.DailyGiftsSent = r.DailyGiftsReceived = 0;
        r.GiftedToday.Clear();
    }

    Role FindRole(Session s, long id, string key)
    {
        Role other = Roles.FirstOrDefault(o => o.Id == id);
        if (other == null)
            Error(s, "friend", key, "玩家不存在", 1);
        return other;
    }

    void FollowPlayer(Session s, Role r, long id)
    {
        Role other = FindRole(s, id, "follow_player");
        if (other == null)
            return;
        if (other == r || r.Follows.Contains(id))
        {
            Error(s, "friend", "follow_player", other == r ? "不能关注自己" : "已经关注了该玩家", 2);
            return;
        }
        r.Follows.Add(id);
        s.Send(new toc_friend_follow_player { friend_data = Friend(r, other) });
        Push(other, new toc_friend_update_data { data = Friend(other, r) });
    }

    void UnfollowPlayer(Session s, Role r, long id)
    {
        Role other = FindRole(s, id, "unfollow_player");
        if (other == null)
            return;
        if (!r.Follows.Remove(id))
        {
            Error(s, "friend", "unfollow_player", "没有关注该玩家", 2);
            return;
        }
        s.Send(new toc_friend_unfollow_player { playerId = id });
        Push(other, new toc_friend_update_data { data = Friend(other, r) });
    }

    /// <summary>One gift a day to each role, at most ConfigMisc friend_daily_can_send a day; the
    /// friend gets a gift mail (MailManager.DailyGift) with ServerData's coin.</summary>
    void SendDailyGift(Session s, Role r, long id)
    {
        Role other = FindRole(s, id, "send_daily_gift");
        if (other == null)
            return;
        DailyGifts(r);
        string refusal = other == r ? "不能给自己赠送"
            : r.GiftedToday.Contains(id) ? "今天已经赠送过该好友"
            : r.DailyGiftsSent >= ConfigMgr.GetTextCfg<ConfigMisc>()["friend_daily_can_send"].ValueInt ? "金币赠送数量超过限制" : null;
        if (refusal != null)
        {
            Error(s, "friend", "send_daily_gift", refusal, 2);
            return;
        }
        r.DailyGiftsSent++;
        r.GiftedToday.Add(id);
        SendMail(other, new Mail
        {
            from_id = r.Id, from_name = r.Data.name, reason = MailManager.DailyGift, title = "好友赠送", content = r.Data.name + "赠送了你金币",
            attachment = new[] { new Attachment { item_id = (int)EnumMoneyType.coin, item_cnt = ServerData.DailyGiftCoin } },
        });
        s.Send(new toc_friend_send_daily_gift { friend_data = Friend(r, other) });
    }

    void DailyGiftInfo(Session s, Role r)
    {
        DailyGifts(r);
        s.Send(new toc_friend_daily_gift_info { daily_receive = r.DailyGiftsReceived, daily_send = r.DailyGiftsSent });
    }

    /// <summary>A taken gift mail counts as a daily gift received.</summary>
    static void CountGift(Role r, Mail mail)
    {
        if (!MailManager.isDailyGift(mail))
            return;
        DailyGifts(r);
        r.DailyGiftsReceived++;
    }
}
