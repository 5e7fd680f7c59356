/*
 * Two tests change a role on the in-process server while holding its Sync lock, then step client
 * frames and poll with Until to check what the hall pops up. Items and a level-up pushed together
 * open one panel after the other. A hero card granted twice gives the hero once and then coin.
 */
using System.Linq;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The reward pop-ups from the stand-in's pushes (Game.Grant, player_attribute level_up): UISystem
/// shows one at a time in the hall, and a hero card held for good comes again converted.
/// </summary>
public class RewardTests : ServerTests
{
    [Fact]
    public void RewardsAndALevelUpShowOneAtATime()
    {
        Role role = CreateRoleAndEnter("rex", "Rex");
        // Every change to server state in this file is made under mServer.Sync.
        lock (mServer.Sync)
        {
            Assert.True(mServer.Game.Grant(role, new[] { new Attachment { item_id = 6002, item_cnt = 5 } }));
            // The level is set before the level_up push, so PlayerSystem.roleData.level later
            // reads 2.
            role.Data.level = 2;
            mServer.Game.Push(role, new toc_player_player_attribute { key = "level_up", val = 2 });
        }
        Assert.True(Until(() => UIManager.IsOpen<PanelRewardItemTip>()), "the items show first");
        // Ten frames give the level-up panel time to open if it were not held behind the item tip.
        Client.Frames(10);
        Assert.False(UIManager.IsOpen<PanelRoleLvlUp>(), "the level-up waits its turn");
        Assert.Equal("钻石", Client.Text("tipLayer/PanelRewardItemTip/bg/rewardList/content/ItemRewardRender(Clone)/txtName"));
        Assert.Equal(5, PlayerSystem.roleData.diamond);

        // Closing the item tip lets the queued level-up show.
        EventSystem.SimulateClick(Client.Find("tipLayer/PanelRewardItemTip/bg/btnOK"));
        Assert.True(Until(() => UIManager.IsOpen<PanelRoleLvlUp>()), "then the level-up");
        Assert.Equal(2, PlayerSystem.roleData.level);
        Assert.NotNull(Client.Find("tipLayer/PanelRoleLvlUp/lvl_up/bg/lvl/LvlUIWidget/lvl_0"));
        EventSystem.SimulateClick(Client.Find("tipLayer/PanelRoleLvlUp/ClickArea"));
        Assert.True(Until(() => !UIManager.IsOpen<PanelRoleLvlUp>()));
    }

    [Fact]
    public void AHeroCardHeldForGoodIsConvertedToItsPrice()
    {
        Role role = CreateRoleAndEnter("hal", "Hal");
        var card = new[] { new Attachment { item_id = 3001, item_cnt = 1 } };
        lock (mServer.Sync)
            mServer.Game.Grant(role, card);
        Assert.True(Until(() => PlayerSystem.heroData.ContainsKey(1002) && ItemDataManager.haveHeroForever(1002)), "the card gives the hero");

        lock (mServer.Sync)
            mServer.Game.Grant(role, card);
        // The second card raises coin by 300 over StartCoin; the bag still holds one 3001 and the
        // role one hero 1002.
        Assert.True(Until(() => PlayerSystem.roleData.coin == ServerData.StartCoin + 300), "the second card turns into its price");
        Assert.Equal(6001, ItemDataManager.ConvertDic[3001].Single().ID);
        Assert.Single(BagModel.Bag, i => i.item_id == 3001);
        lock (mServer.Sync)
            Assert.Single(role.Heroes, h => h.heroid == 1002);
        Until(() => UIManager.IsOpen<PanelRewardHeroTip>());
        // Whichever tip is open is clicked shut, at most ten times, five frames apart.
        for (int i = 0; i < 10 && (UIManager.IsOpen<PanelRewardHeroTip>() || UIManager.IsOpen<PanelRewardItemTip>()); i++)
        {
            EventSystem.SimulateClick(Client.Find(UIManager.IsOpen<PanelRewardHeroTip>() ? "tipLayer/PanelRewardHeroTip/bg/btnGroup/btnOK" : "tipLayer/PanelRewardItemTip/bg/btnOK"));
            Client.Frames(5);
        }
    }
}
