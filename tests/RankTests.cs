using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Leaderboards (PanelRank) and ranked play against the game server stand-in.
/// </summary>
public class RankTests : ServerTests
{
    /// <summary>
    /// Path prefix shared by every control on the rank panel's right side.
    /// </summary>
    const string Rank = "contentLayer/PanelRank/rightView/";

    [Fact]
    public void TheLevelBoardListsTheRolesByLevelPageByPageWithTheRolesOwnRank()
    {
        // The server's game data is shared with its own thread, so every change to it holds Sync.
        lock (mServer.Sync)
        {
            var others = new Account { Name = "others" };
            // Levels run from 2 to 13, so R12 (level 13) tops the board and R1 (level 2) is
            // twelfth.
            for (int i = 1; i <= 12; i++)
                others.Roles.Add(new Role { Id = 20000 + i, Data = new RoleData { name = "R" + i, level = i + 1 } });
            mServer.Game.Accounts[others.Name] = others;
        }
        CreateRoleAndEnter("lena", "Lena");
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/left/btnRank"));
        // The new role ranks after all twelve roles, so its own rank is 13.
        Assert.True(Until(() => Client.Text(Rank + "myRank") == "我的排名：13"), "the role's own rank, below the twelve");
        // Thirteen roles at ten per page give two pages; page 2 holds the last three: R2, R1 and
        // Lena.
        Assert.Equal("1/2", Client.Text(Rank + "page/pageNum"));
        Assert.Equal(new[] { "R12", "R11", "R10" }, new[] { 1, 2, 3 }.Select(i => Client.Text(Rank + "ScrollView/Viewport/top/rank" + i + "/name")));
        EventSystem.SimulateClick(Client.Find(Rank + "page/btnNext"));
        Assert.True(Until(() => Client.Text(Rank + "page/pageNum") == "2/2"));
        // Page 2 is read from the RankItem rows under Content rather than from the top three
        // slots.
        var names = Client.Find(Rank + "ScrollView/Viewport/Content").GetComponentsInChildren<RankItem>().Select(item => item.transform.Find("name").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(new[] { "R2", "R1", "Lena" }, names);

        // The grade tab's boards are copies of its menuToggle, which lies beside its menuItems:
        // they go in menuItems, where the tab's header finds its sub-tabs and asks for the first.
        const string grade = "contentLayer/PanelRank/leftTabs/ToggleList/content/ItemRankTabbar(Clone)/";
        // The copies keep the order survivor, then killer.
        Assert.Equal(new[] { "rank_survivor", "rank_killer" }, Client.Find(grade + "menuItems").transform.Cast<UnityEngine.Transform>().Select(t => t.name));
        EventSystem.SimulateClick(Client.Find(grade + "ToggleSurvivor"));
        Assert.True(Until(() => Client.Text(Rank + "ScrollView/Viewport/top/txt_Num") == "段位"), "the survivors' grade board");
        // Clicking the header selects its first sub-tab.
        Assert.True(Client.Find(grade + "menuItems/rank_survivor").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void TheFriendsFilterAsksForTheFriendBoardAndListsOnlyFriends()
    {
        Role tess = CreateRoleAndEnter("tess", "Tess");
        lock (mServer.Sync)
        {
            var others = new Account { Name = "others" };
            others.Roles.Add(new Role { Id = 20001, Data = new RoleData { name = "Fred", level = 5 } });
            others.Roles.Add(new Role { Id = 20002, Data = new RoleData { name = "Nora", level = 9 } });
            mServer.Game.Accounts[others.Name] = others;
            // Tess follows only Fred, while both Fred and Nora follow Tess; the friend board keeps
            // only mutual follows.
            tess.Follows.Add(20001);
            others.Roles[0].Follows.Add(tess.Id);
            others.Roles[1].Follows.Add(tess.Id);
        }
        // Names in the three top slots; an empty slot reads as "".
        Func<string[]> top = () => new[] { 1, 2, 3 }.Select(i => Client.Text(Rank + "ScrollView/Viewport/top/rank" + i + "/name")).ToArray();
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/left/btnRank"));
        Assert.True(Until(() => top().SequenceEqual(new[] { "Nora", "Fred", "Tess" })), "the whole board");
        EventSystem.SimulateClick(Client.Find(Rank + "toggleGroup/friendToggle"));
        // Fred (level 5) ranks above Tess, Nora drops out, and the third slot is empty.
        Assert.True(Until(() => top().SequenceEqual(new[] { "Fred", "Tess", "" })), "a fan who is not followed back is no friend");
        // The two filters are exclusive, so turning on one turns off the other.
        Assert.False(Client.Find(Rank + "toggleGroup/AllToggle").GetComponent<Toggle>().isOn);
        // On the friend board Tess is second, behind Fred.
        Assert.True(Until(() => Client.Text(Rank + "myRank") == "我的排名：2"));
        EventSystem.SimulateClick(Client.Find(Rank + "toggleGroup/AllToggle"));
        Assert.True(Until(() => top()[0] == "Nora"));
        Assert.False(Client.Find(Rank + "toggleGroup/friendToggle").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void TheRankedButtonOpensTheMatchingScreenOnlyInASeasonAndTheSeasonIsAnnouncedOnce()
    {
        CreateRoleAndEnter("rita", "Rita");
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/mid/Ranking/btnRanking"));
        // The first press opens the matching screen and announces the season in force on top of
        // it.
        Assert.True(Until(() => UIManager.IsOpen<PanelMatching>() && UIManager.IsOpen<PanelRankSeason>()), "the season in force is announced");
        // A new role starts in the first bronze grade.
        Assert.Equal("青铜1", Client.Text("contentLayer/PanelMatching/mainView/middleObj/iconObj/txtMatchTitle"));
        Assert.Equal("开始匹配", Client.Text("contentLayer/PanelMatching/mainView/bottomObj/btnStartMatch/Text"));
        UIManager.HidePanel<PanelRankSeason>();
        UIManager.ShowPanel<PanelMain>();
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/mid/Ranking/btnRanking"));
        Assert.True(Until(() => UIManager.IsOpen<PanelMatching>()));
        // Thirty frames give a repeated announcement time to appear before the test checks that it
        // did not.
        Client.Frames(30);
        Assert.False(UIManager.IsOpen<PanelRankSeason>(), "a season already announced is not announced again");

        // A day later the season's time windows are those of that day.
        var season = MatchRankModel.GetNowSeason(Logic.ConfigMgr.GetTextCfg<ConfigRankSeason>().All);
        Assert.True(MatchRankModel.isInTimeLimit(season, TimeUtil.GetNowTimeStamp()));
        // The offset is the game clock's lead over the local clock; adding 86400 moves it one day
        // on.
        int offset = TimeUtil.GetNowTimeStamp() - TimeUtil.GetTimeStamp(DateTime.Now);
        TimeUtil.UpdateTime(offset + 86400);
        try
        {
            Assert.True(MatchRankModel.isInTimeLimit(season, TimeUtil.GetNowTimeStamp()), "the next day's window is open");
        }
        finally { TimeUtil.UpdateTime(offset); }

        // Outside every season the button only shows the code's tip.
        string seasons = Logic.LogicUtil.TxtCfg["ConfigRankSeason"];
        try
        {
            // A single season that ends at timestamp 1000 leaves no current season.
            Logic.LogicUtil.TxtCfg["ConfigRankSeason"] = "Season\tStartTime\tEndTime\n1\t0\t1000\n";
            // Unloading drops the cached table, so the next read parses the new text.
            Logic.ConfigMgr.UnloadCfg("ConfigRankSeason");
            UIManager.ShowPanel<PanelMain>();
            EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/mid/Ranking/btnRanking"));
            Assert.True(Until(() => TipShown("不在赛季时间")));
            Assert.False(UIManager.IsOpen<PanelMatching>());
        }
        finally
        {
            Logic.LogicUtil.TxtCfg["ConfigRankSeason"] = seasons;
            // Unloading again makes the next read reload the shipped table.
            Logic.ConfigMgr.UnloadCfg("ConfigRankSeason");
        }
    }

    // A promotion series' result, popped as the result screen pops it with the state known then:
    // the state that arrives while it shows is kept, and the first click shows it over the scores.
    [Fact]
    public void APromotionStateThatArrivesWhileTheSeriesResultShowsIsShownOnTheFirstClick()
    {
        CreateRoleAndEnter("rita", "Rita");
        var result = new toc_rank_upgrade_result { fight_id = 7, list = new p_result_data[0], record = new uint[] { 1, 0 }, ranklevel_id = 1 };
        // Pops the panel the way the result screen does, with the series result for fight 7 and a
        // record of one to zero.
        UIManager.PopPanel<PanelRankMatchJinjiScore>(new object[] { result, -1 }, false, null, true, LayerType.Tip, false, 0.5f);
        Assert.True(Until(() => UIManager.IsOpen<PanelRankMatchJinjiScore>()));
        // The state carries fight 7's id and arrives while the panel is already open.
        PanelTests.Receive(new toc_rank_upgrade_state { id = 7, state = 1 });
        EventSystem.SimulateClick(Client.Find("tipLayer/PanelRankMatchJinjiScore/ClickArea"));
        Assert.True(UIManager.IsOpen<PanelRankMatchJinjiScore>(), "the first click shows the state and does not close");
        // The first click shows the state in place of the scores, so scoreObj is gone.
        Assert.Null(Client.Find("tipLayer/PanelRankMatchJinjiScore/scoreObj"));
        EventSystem.SimulateClick(Client.Find("tipLayer/PanelRankMatchJinjiScore/ClickArea"));
        Assert.False(UIManager.IsOpen<PanelRankMatchJinjiScore>());
    }
}
