using System.Linq;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Leaderboards (PanelRank) and ranked play against the game server stand-in.
/// </summary>
public class RankTests : ServerTests
{
    const string Rank = "contentLayer/PanelRank/rightView/";

    [Fact]
    public void TheLevelBoardListsTheRolesByLevelPageByPageWithTheRolesOwnRank()
    {
        lock (mServer.Sync)
        {
            var others = new Account { Name = "others" };
            for (int i = 1; i <= 12; i++)
                others.Roles.Add(new Role { Id = 20000 + i, Data = new RoleData { name = "R" + i, level = i + 1 } });
            mServer.Game.Accounts[others.Name] = others;
        }
        CreateRoleAndEnter("lena", "Lena");
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/left/btnRank"));
        Assert.True(Until(() => Client.Text(Rank + "myRank") == "我的排名：13"), "the role's own rank, below the twelve");
        Assert.Equal("1/2", Client.Text(Rank + "page/pageNum"));
        Assert.Equal(new[] { "R12", "R11", "R10" }, new[] { 1, 2, 3 }.Select(i => Client.Text(Rank + "ScrollView/Viewport/top/rank" + i + "/name")));

        EventSystem.SimulateClick(Client.Find(Rank + "page/btnNext"));
        Assert.True(Until(() => Client.Text(Rank + "page/pageNum") == "2/2"));
        var names = Client.Find(Rank + "ScrollView/Viewport/Content").GetComponentsInChildren<RankItem>().Select(item => item.transform.Find("name").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(new[] { "R2", "R1", "Lena" }, names);
    }
}
