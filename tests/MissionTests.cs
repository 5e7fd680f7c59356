using System.Linq;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Missions (PanelMission's daily and growth tabs, PlayerMissionData) against the game server stand-in.
/// </summary>
public class MissionTests : ServerTests
{
    const string Daily = "contentLayer/PanelMission/DailyMissionView/";
    /// <summary>
    /// Mission rows are named by mission id, so a row's path is this prefix plus the id.
    /// </summary>
    const string Item = Daily + "middleObj/ScrollDataGrid/content/";

    [Fact]
    public void ADoneMissionsRewardReachesTheRoleOnceAndOpensTheActivityChest()
    {
        Role role = CreateRoleAndEnter("mo", "Mo");
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/bottom/task/bg/icon"));
        Assert.True(Until(() => Client.Find(Item + "101/btnGet") != null), "today's login mission is done");
        EventSystem.SimulateClick(Client.Find(Item + "101/btnGet"));
        Assert.True(Until(() => Client.Text(Daily + "topObj/txtActiveNum") == "30"), "its 30 activity points count");
        Assert.Equal(SyncMission.MISSION_STATE.GOTREWARD, PlayerMissionData.singleton.GetMission(101).m_status);
        Assert.Equal(SyncMission.MISSION_STATE.DONE, PlayerMissionData.singleton.GetMission(31).m_status);

        NetLayer.Send(new tos_player_get_mission_reward { mission_id = 101 });
        Assert.True(Until(() => TipShown("奖励已领取")), "a second claim is refused");
        NetLayer.Send(new tos_player_get_mission_reward { mission_id = 102 });
        Assert.True(Until(() => TipShown("任务未完成")), "an unfinished mission is refused");
        lock (mServer.Sync)
            Assert.Equal(1050, role.Data.coin);

        // A finished match moves the match missions (the results push them).
        lock (mServer.Sync)
            mServer.Game.MissionProgress(role, "finish_match", 1);
        Assert.True(Until(() => PlayerMissionData.singleton.GetMission(102).m_status == SyncMission.MISSION_STATE.DONE));
        Assert.Equal(1, PlayerMissionData.singleton.GetMission(103).m_doneCount);
    }
}
