// Stands in for the game server's achievements: the achievement missions are the role's missions
// (Missions.cs); claiming one adds its points (ConfigMission ActivityAdd) to its group (1 killer,
// 2 survivor, 3 common), and a group's point rewards (ConfigAchieveReward) are taken once each when
// the group has the points.
using System.Collections.Generic;
using System.Linq;

public partial class Role
{
    /// <summary>The achievement points of the groups 1 (killer), 2 (survivor) and 3 (common), by group.</summary>
    public readonly int[] AchievementPoints = new int[4];
    /// <summary>The ConfigAchieveReward ids whose reward the role took.</summary>
    public readonly HashSet<int> AchievementRewardsTaken = new HashSet<int>();
}

public partial class Game
{
    /// <summary>A point reward's status as AchievementDataMananger reads it: ACHIEVEMENT_GOT once taken, else 0.</summary>
    static p_achievement_point_status[] PointStatuses(Role r, int group) =>
        Logic.ConfigMgr.GetTextCfg<ConfigAchieveReward>().GetAchieveRewardByGroupId(group)
            .Select(l => new p_achievement_point_status { id = (uint)l.Id, status = (byte)(r.AchievementRewardsTaken.Contains(l.Id) ? AchievementDataMananger.STATE_TYPE.ACHIEVEMENT_GOT : 0) }).ToArray();

    void AchievementData(Session s, Role r) =>
        s.Send(new toc_player_achievement_data { point_killer = (uint)r.AchievementPoints[1], point_survivor = (uint)r.AchievementPoints[2], point_general = (uint)r.AchievementPoints[3] });

    void AchievementPointStatus(Session s, Role r, int group) =>
        s.Send(new toc_player_achievement_point_status { group_id = (byte)group, list = PointStatuses(r, group) });

    /// <summary>A claimed achievement's points go to its group (called as its mission reward is claimed).</summary>
    void AddAchievementPoints(Role r, ConfigMissionLine line)
    {
        if (line.GroupId < 1 || line.GroupId > 3 || line.ActivityAdd <= 0)
            return;
        r.AchievementPoints[line.GroupId] += line.ActivityAdd;
        Push(r, new toc_player_achievement_point { group_id = (byte)line.GroupId, point = (uint)r.AchievementPoints[line.GroupId] });
    }

    void AchievementPointReward(Session s, Role r, int id)
    {
        ConfigAchieveRewardLine line = Logic.ConfigMgr.GetTextCfg<ConfigAchieveReward>().GetLine(id);
        string refusal = line == null ? "奖励不存在" : r.AchievementRewardsTaken.Contains(id) ? "奖励已领取"
            : line.GroupId < 1 || line.GroupId > 3 || r.AchievementPoints[line.GroupId] < line.AchievePoint ? "成就点不足" : null;
        if (refusal != null)
        {
            Error(s, "player", "achievement_point_reward", refusal, 1);
            return;
        }
        r.AchievementRewardsTaken.Add(id);
        GrantReward(r, line.Reward);
        s.Send(new toc_player_achievement_point_status_changed { group_id = (byte)line.GroupId, list = PointStatuses(r, line.GroupId) });
        s.Send(new toc_player_achievement_point_reward { id = (uint)id });
    }
}
