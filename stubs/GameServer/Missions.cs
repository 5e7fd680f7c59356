// Stands in for the game server's missions: each role's daily and weekly activity points (what its
// claimed daily missions add, ConfigMission ActivityAdd), counted from the start of the day and of
// the week.
using System;
using System.Linq;

public partial class Role
{
    /// <summary>The activity points of the day and of the week, and the day and week they count for.</summary>
    public int DailyActivity, WeeklyActivity;
    public DateTime ActivityDay, ActivityWeek;
}

public partial class Game
{
    /// <summary>Starts the role's activity counts afresh on a new day and in a new week (weeks start on Monday).</summary>
    static void RollActivity(Role r)
    {
        DateTime today = Today, week = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        if (r.ActivityDay != today)
        {
            r.ActivityDay = today;
            r.DailyActivity = 0;
        }
        if (r.ActivityWeek != week)
        {
            r.ActivityWeek = week;
            r.WeeklyActivity = 0;
        }
    }

    void DailyActivity(Session s, Role r)
    {
        RollActivity(r);
        s.Send(new toc_player_daily_mission_activity { daily_activity = r.DailyActivity });
    }

    /// <summary>Grants the items of a ConfigReward row (with the reward pop-up).</summary>
    void GrantReward(Role r, string rewardId) => Grant(r, RewardItems(rewardId));

    /// <summary>The items of a ConfigReward row.</summary>
    static Attachment[] RewardItems(string rewardId) =>
        Logic.ConfigMgr.GetTextCfg<ConfigReward>().GetLine(rewardId).ItemList.Select(i => new Attachment { item_id = i.ID, item_cnt = i.cnt, days = (int)i.day }).ToArray();

    /// <summary>A role's money by its player_attribute key.</summary>
    static int Money(Role r, string key) =>
        key == "coin" ? r.Data.coin : key == "diamond" ? r.Data.diamond : key == "vounch" ? r.Data.vounch : r.Data.skill_point;
}
