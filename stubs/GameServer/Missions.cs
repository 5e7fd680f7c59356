// Stands in for the game server's missions: each role holds the missions of the client's
// ConfigMission (daily, the daily and weekly activity chests, growth and achievements), their
// progress counted by condition (Cond: "login" today, "level_up" the role's level, "finish_match"
// from the match results, "daily_activity"/"weekly_activity" the activity points that claimed daily
// missions add, ActivityAdd), daily ones afresh each day and weekly ones each week; a finished
// mission's reward is claimed once.
using System;
using System.Linq;
using State = SyncMission.MISSION_STATE;
using Type = PlayerMissionData.MISSION_TYPE;

public partial class Role
{
    /// <summary>The activity points of the day and of the week, and the day and week they count for.</summary>
    public int DailyActivity, WeeklyActivity;
    public DateTime ActivityDay, ActivityWeek;
}

public partial class Game
{
    static readonly Type[] RoleMissionTypes = { Type.DAILY, Type.DAILYACTIVE, Type.WEEKLYACTIVE, Type.LEVEL, Type.ACHIEVEMENT };

    /// <summary>Starts the role's activity and its daily missions afresh on a new day, and the weekly
    /// ones in a new week (weeks start on Monday).</summary>
    static void RollActivity(Role r)
    {
        DateTime today = LocalToday, week = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        if (r.ActivityDay != today)
        {
            r.ActivityDay = today;
            r.DailyActivity = 0;
            Restart(r, Type.DAILY, Type.DAILYACTIVE);
        }
        if (r.ActivityWeek != week)
        {
            r.ActivityWeek = week;
            r.WeeklyActivity = 0;
            Restart(r, Type.WEEKLYACTIVE);
        }
    }

    static void Restart(Role r, params Type[] types)
    {
        foreach (p_mission_data_toc m in r.Missions.Where(m => types.Contains((Type)MissionLine(m.id).Type)))
        {
            m.progress = 0;
            m.status = (int)State.ACCEPT;
        }
    }

    static ConfigMissionLine MissionLine(int id) => Logic.ConfigMgr.GetTextCfg<ConfigMission>().GetLine(id);

    /// <summary>Gives the role the table's missions it lacks, starts the day's and week's afresh and
    /// counts what the role's state says (today's login, its level, its activity).</summary>
    void UpdateMissions(Role r)
    {
        foreach (ConfigMissionLine line in Logic.ConfigMgr.GetTextCfg<ConfigMission>().All)
            if (RoleMissionTypes.Contains((Type)line.Type) && !r.Missions.Any(m => m.id == line.ID) && !r.FinishedMissions.Contains(line.ID))
                r.Missions.Add(new p_mission_data_toc { id = line.ID, status = (int)State.ACCEPT });
        RollActivity(r);
        MissionProgress(r, "login", 1, true, false);
        MissionProgress(r, "level_up", r.Data.level, true, false);
        MissionProgress(r, "daily_activity", r.DailyActivity, true, false);
        MissionProgress(r, "weekly_activity", r.WeeklyActivity, true, false);
    }

    /// <summary>Moves the progress of the role's unfinished missions of a condition (adds amount, or
    /// sets it), up to the mission's Count, where it is done; with push, each change goes to the
    /// role's client (toc_player_modify_mission). A finished match counts as
    /// MissionProgress(r, "finish_match", 1, camp: the camp played), where an achievement of the
    /// killer (1) or survivor (2) group counts for its camp only.</summary>
    internal void MissionProgress(Role r, string cond, int amount, bool set = false, bool push = true, int camp = 0)
    {
        foreach (p_mission_data_toc m in r.Missions)
        {
            ConfigMissionLine line = MissionLine(m.id);
            if (line.Cond != cond || m.status >= (int)State.DONE
                || (camp != 0 && line.Type == (int)Type.ACHIEVEMENT && (line.GroupId == 1 || line.GroupId == 2) && line.GroupId != camp))
                continue;
            int progress = Math.Min(line.Count, set ? amount : m.progress + amount);
            if (progress == m.progress)
                continue;
            m.progress = progress;
            m.status = (int)(progress >= line.Count ? State.DONE : progress > 0 ? State.DOING : State.ACCEPT);
            if (push)
                Push(r, new toc_player_modify_mission { type = PlayerMissionData.DEALTYPE_ADD, mission = m });
        }
    }

    void MissionData(Session s, Role r)
    {
        UpdateMissions(r);
        s.Send(new toc_player_mission_data { missions = r.Missions.ToArray(), finished_missions = r.FinishedMissions.ToArray() });
    }

    void DailyActivity(Session s, Role r)
    {
        RollActivity(r);
        s.Send(new toc_player_daily_mission_activity { daily_activity = r.DailyActivity });
    }

    void WeeklyActivity(Session s, Role r)
    {
        RollActivity(r);
        s.Send(new toc_player_weekly_mission_activity { weekly_activity = r.WeeklyActivity });
    }

    /// <summary>Claims a done mission's reward once; a daily mission's ActivityAdd counts toward the
    /// day's and the week's activity chests.</summary>
    void MissionReward(Session s, Role r, int id)
    {
        RollActivity(r);
        p_mission_data_toc m = r.Missions.FirstOrDefault(o => o.id == id);
        string refusal = m == null ? "任务不存在" : m.status == (int)State.GOTREWARD ? "奖励已领取" : m.status != (int)State.DONE ? "任务未完成" : null;
        if (refusal != null)
        {
            Error(s, "player", "get_mission_reward", refusal, 1);
            return;
        }
        ConfigMissionLine line = MissionLine(id);
        m.status = (int)State.GOTREWARD;
        GrantReward(r, line.RewardId);
        Push(r, new toc_player_modify_mission { type = PlayerMissionData.DEALTYPE_ADD, mission = m });
        s.Send(new toc_player_get_mission_reward { mission_id = id });
        if (line.Type == (int)Type.ACHIEVEMENT)
            AddAchievementPoints(r, line);
        if (line.Type == (int)Type.DAILY && line.ActivityAdd > 0)
        {
            r.DailyActivity += line.ActivityAdd;
            r.WeeklyActivity += line.ActivityAdd;
            MissionProgress(r, "daily_activity", r.DailyActivity, true);
            MissionProgress(r, "weekly_activity", r.WeeklyActivity, true);
            DailyActivity(s, r);
            WeeklyActivity(s, r);
        }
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
