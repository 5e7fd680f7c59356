using System;
using System.Linq;
using Thrift.Protocol;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Internal;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tutorial's chapters as a new role meets them.
/// </summary>
public class GuideTests : ServerTests, IDisposable
{
    /// <summary>The GM panel that the GM account got goes with the test, and the UI gets its input back.</summary>
    public new void Dispose()
    {
        CloseGmPanel();
        base.Dispose();
    }

    // A new role's first chapter: the welcome panel, a tip, the tutorial battle behind the loading
    // screen with a killer bot, and back to the hall when the battle ends; each step is reported and
    // the chapter is saved, so the next login goes straight to the hall.
    [Fact]
    public void NewRolesFirstChapterPlaysTheTutorialBattleAndIsSaved()
    {
        LogIn("u_001");
        Assert.True(Until(() => (Client.Text(CreateRole + "inputWindow/InputField") ?? "").StartsWith("玩家")));
        Client.Find(CreateRole + "inputWindow/InputField").GetComponent<InputField>().SimulateTyping("Alice");
        EventSystem.SimulateClick(Client.Find(CreateRole + "btn_confirm"));
        Assert.True(Until(() => Client.Text("popLayer/PanelGuide/background/txtContent") == "欢迎来到训练场！点击继续。"), "the welcome panel");
        Client.Frames(1);
        EventSystem.SimulateClick(Client.Find("popLayer/PanelGuide/background"));
        Assert.True(Until(() => Client.Text("popLayer/PanelGuideTips/background/txtContent") == "修好烟花机，从大门逃出去，小心馆长！"), "the tip");
        Assert.True(Until(() => Driver.singleton.InBattle() && Driver.singleton.mViewGame.Game.Killers.Count == 1), "the battle starts and the bot joins");
        Assert.Equal(2001, Driver.singleton.mViewGame.MyViewActor.Actor.Cfg.Id);
        Assert.True(Driver.singleton.mViewGame.Game.Killers[0].Player.IsAI);
        // The battle's settings offer a survivor the surrender (its cooldown from SkillCast 1001).
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelBattle/Setting/Image"));
        Assert.True(Until(() => Client.Text("tvLayer/PanelSetting/bg/btnSurrender/Text") == "发起投降"));
        EventSystem.SimulateClick(Client.Find("tvLayer/PanelSetting/bg/btnClose"));

        IMGUI.Click("GUI/GM");
        Client.Frames(2);
        IMGUI.Click("GUI/GM 面板/录像/...");
        Client.Frames(2);
        IMGUI.Click("GUI/GM 面板/16倍速");
        Client.Frames(2);
        IMGUI.Click("GUI/GM 面板/X");
        for (int i = 0; i < 3000 && Driver.singleton.InBattle(); i++)
            Client.Frames(1);
        AssertHall();
        Role role;
        lock (mServer.Sync)
            role = mServer.Game.Accounts["u_001"].Roles.Single();
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, role.LogEvents);
        Assert.True(((CDict)role.ClientValue["finishedChapter"]).ContainsKey("chapter1-1"));

        Driver.singleton.ReturnToLogin(PanelHall.LoginType.Normal);
        Assert.True(Until(() => Client.Find(Login + "btnLogin") != null));
        LogIn("u_001");
        AssertHall();
        Assert.False(UIManager.IsOpen<PanelGuide>());
    }

    // A level's chapter starts when the role reaches the level (here by the GM's server command),
    // and a panel's chapter the first time that panel shows, not again once it is saved.
    [Fact]
    public void LevelAndPanelChaptersStartOnTheirTriggerOnce()
    {
        CreateRoleAndEnter("u_001", "Alice");
        Assert.True(Until(() => IMGUI.Has("GUI/GM")));
        foreach (string item in new[] { "GM", "GM 面板/服务器/...", "GM 面板/role/...", "GM 面板/level_up", "GM 面板/level_up", "GM 面板/X" })
        {
            IMGUI.Click("GUI/" + item);
            Client.Frames(2);
        }
        Assert.True(Until(() => Client.Text("popLayer/PanelGuideTips/background/txtContent") == "升到3级了！去试试排位赛吧。"));
        Assert.Equal(3, PlayerSystem.roleData.level);
        Assert.True(Until(() => !UIManager.IsOpen<PanelGuideTips>()), "the tip goes after its time");

        UIManager.ShowRuleIntro("行为分", "说明");
        Assert.True(Until(() => Client.Text("popLayer/PanelGuideTips/background/txtContent") == "这里是玩法说明，看完点关闭。"));
        Assert.True(Until(() => !UIManager.IsOpen<PanelGuideTips>()));
        EventSystem.SimulateClick(Client.Find("tipLayer/PanelRuleIntro/bg/btnClose"));
        UIManager.ShowRuleIntro("行为分", "说明");
        Client.Frames(5);
        Assert.False(UIManager.IsOpen<PanelGuideTips>());
        lock (mServer.Sync)
            Assert.Equal(new[] { 7, 8 }, mServer.Game.Accounts["u_001"].Roles.Single().LogEvents);
    }

    // The camp choice's tutorial: a tab a view, each view's pages moved between by btnNext/btnPre,
    // a swipe and the page toggles; the killer group's header shows the killer's first view.
    [Fact]
    public void TheTutorialFromTheCampChoiceTurnsItsPagesAndSwitchesTabs()
    {
        const string Bg = "contentLayer/PanelTutorial/bg/", View = Bg + "viewSurvivor/1/";
        CreateRoleAndEnter("tina", "Tina");
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/mid/Battle"));
        Assert.True(Until(() => UIManager.IsOpen<PanelSelectCamp>()));
        Assert.Empty(Errors(() =>
        {
            EventSystem.SimulateClick(Client.Find("popLayer/PanelSelectCamp/UnChange/btnTutorial"));
            Assert.True(Until(() => Client.Find(View + "toggleGrid/1") != null), "the first survivor tab's view");
        }));
        Func<int, bool> onPage = page => Client.Find(View + "toggleGrid/" + page).GetComponent<Toggle>().isOn
            && Client.Find(View + "pageGrid").GetComponent<ScrollRect>().horizontalNormalizedPosition == page - 1;
        Assert.True(onPage(1) && Client.Find(View + "btnPre") == null);
        EventSystem.SimulateClick(Client.Find(View + "btnNext"));
        Assert.True(Until(() => onPage(2) && Client.Find(View + "btnNext") == null), "btnNext scrolls to the second page");
        EventSystem.SimulateDrag(Client.Find(View + "SlideArea"), new Vector2(80, 0));
        Assert.True(Until(() => onPage(1)), "a swipe to the right goes back");
        EventSystem.SimulateClick(Client.Find(View + "toggleGrid/2"));
        Assert.True(Until(() => onPage(2) && !Client.Find(View + "toggleGrid/1").GetComponent<Toggle>().isOn), "the page's toggle");
        EventSystem.SimulateClick(Client.Find(View + "btnPre"));
        Assert.True(Until(() => onPage(1)));

        EventSystem.SimulateClick(Client.Find(Bg + "ToggleList/content/Survivor/ScrollRect/content/2"));
        Assert.True(Until(() => Client.Find(Bg + "viewSurvivor/2") != null && Client.Find(Bg + "viewSurvivor/1") == null), "the second tab's view");
        EventSystem.SimulateClick(Client.Find(Bg + "ToggleList/content/Killer/Toggle"));
        Assert.True(Until(() => Client.Find(Bg + "viewKiller/1/toggleGrid/1") != null && Client.Find(Bg + "viewSurvivor/2") == null), "the killer's first view");
        Assert.False(Client.Find(Bg + "ToggleList/content/Survivor/Toggle").GetComponent<Toggle>().isOn);
    }
}
