using UnityEngine.EventSystems;
using Xunit;

public class QuickInputTests : ServerTests
{
    static void Click(string path)
    {
        Assert.True(Until(() => Client.Find(path) != null && Client.Find(path).activeInHierarchy), path);
        EventSystem.SimulateClick(Client.Find(path));
    }

    // A survivor's match from the hall: the rule turns quick chat on, the button opens the
    // survivor lines, the picked line comes back on the survivor camp's fight channel as the
    // player's bubble, and the button cools down (a click then opens nothing).
    [Fact]
    public void ASurvivorsQuickLineGoesOutAndTheButtonCoolsDown()
    {
        CreateRoleAndEnter("u_quick", "Quick");
        try
        {
            Click("contentLayer/PanelMain/mid/Battle");
            Click("popLayer/PanelSelectCamp/UnChange/btnSurvivor");
            Click("popLayer/PanelMatchRoom/bg/btnStartMatch");
            Click("tvLayer/PanelQuickMatch/bg/Success/btnConfirm");
            Click("tvLayer/PanelBattleRoom/bg/Right/btnReady");
            Assert.True(Until(() => Driver.singleton.mViewGame?.MyViewActor?.Body != null), "the fight runs");
            Click("contentLayer/PanelBattle/QuiteChatInfo/Image");
            Assert.True(Until(() => UIManager.IsOpen<PanelBattleQuickInput>()));
            Click("popLayer/PanelBattleQuickInput/bg/inputList/content/item(Clone)");
            Assert.True(Until(() => Client.Text("contentLayer/PanelBattle/QuiteChatInfo/Text") == "5"), "the button cools down");
            Assert.True(Until(() => Client.Text("contentLayer/PanelBattle/Players/player(Clone)/bg/Text") == "我来修机"), "the line comes back");
            Assert.False(UIManager.IsOpen<PanelBattleQuickInput>());
            Click("contentLayer/PanelBattle/QuiteChatInfo/Image");
            Client.Frames(2);
            Assert.False(UIManager.IsOpen<PanelBattleQuickInput>(), "no line while it cools down");
        }
        finally
        {
            Driver.singleton.ReturnToHall();
            Client.Frames(2);
            if (TeamModel.Instance.IsInTeam())
                TeamModel.Instance.LeaveTeam();
            Until(() => !TeamModel.Instance.IsInTeam());
        }
    }
}
