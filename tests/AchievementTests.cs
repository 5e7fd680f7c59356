/*
 * Drives the achievement panel with simulated clicks and checks both the client's managers and,
 * under mServer.Sync, the server's role data. One test claims a common achievement and its first
 * point tier through the panel, then sends raw tier requests to see a repeat and an over-budget
 * claim refused. The other advances a mission on the server and waits for the achievement pop-up,
 * closing any reward pop-up queued ahead of it.
 */
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Achievements (PanelAchievement, AchievementDataMananger) against the game server stand-in.
/// </summary>
public class AchievementTests : ServerTests
{
    const string Main = "contentLayer/PanelAchievement/MainView/";

    [Fact]
    public void AClaimedAchievementsPointsTakeTheGroupsPointRewardOnce()
    {
        Role role = CreateRoleAndEnter("ada", "Ada");
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/bottom/bg/btnGroup/btnAchie"));
        Assert.True(Until(() => Client.Find(Main + "tabGroup/tabCommon") != null));
        EventSystem.SimulateClick(Client.Find(Main + "tabGroup/tabCommon"));
        Assert.True(Until(() => Achievement("初来乍到") != null), "the common group lists the first-login achievement");
        EventSystem.SimulateClick(Achievement("初来乍到"));
        Assert.True(Until(() => AchievementDataMananger.singleton.achievementPointCommon == 10), "its 10 points count");
        Assert.True(Until(() => Client.Find(Main + "rightTop/btnGetReward").GetComponent<Button>().enabled));
        EventSystem.SimulateClick(Client.Find(Main + "rightTop/btnGetReward"));
        Assert.True(Until(() => Client.Text(Main + "rightTop/rewardObj/txtNum") == "30奖励："), "the next tier is shown");

        // The messages treat tier 3 as the one the button just claimed, so sending it again must
        // be refused, and tier 4 needs more than the 10 points held.
        NetLayer.Send(new tos_player_achievement_point_reward { id = 3 });
        Assert.True(Until(() => TipShown("奖励已领取")), "a second take is refused");
        NetLayer.Send(new tos_player_achievement_point_reward { id = 4 });
        Assert.True(Until(() => TipShown("成就点不足")), "a tier above the points is refused");
        // Diamonds still at 10 after both refusals show that neither refused request paid out.
        lock (mServer.Sync)
            Assert.Equal(10, role.Data.diamond);
    }

    [Fact]
    public void ANewlyDoneAchievementReachesThePopUp()
    {
        Role role = CreateRoleAndEnter("abe", "Abe");
        lock (mServer.Sync)
            mServer.Game.MissionProgress(role, "finish_match", 1);
        // A reward pop-up still queued goes first; the user closes it.
        Assert.True(Until(() =>
        {
            if (UIManager.IsOpen<PanelRewardItemTip>())
                EventSystem.SimulateClick(Client.Find("tipLayer/PanelRewardItemTip/bg/btnOK"));
            return UIManager.IsOpen<PanelAchievementGet>();
        }), "the achievement pop-up opens");
        Assert.NotNull(FindText("初次逃脱", "初次狩猎"));
    }

    static string FindText(params string[] texts) =>
        UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).FirstOrDefault(texts.Contains);

    static UnityEngine.GameObject Achievement(string name) =>
        Client.Find(Main + "ScrollDataGrid/content")?.GetComponentsInChildren<Text>().Where(t => t.name == "txtName" && t.text == name).Select(t => t.transform.parent.gameObject).FirstOrDefault();
}
