/*
 * Grants items on the server under mServer.Sync, then drives the bag panel along its real object
 * paths with simulated clicks. Each step waits with Until for the server's reply to reach
 * BagModel, PlayerSystem or a tip before asserting. Both tests end by backing out to PanelMain.
 * The oversell case is sent straight through BagModel rather than the panel, and the server's
 * coins are read again to show nothing changed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The bag from the hall's bag button against the game server stand-in: an item sold through
/// PanelBagOperate and the confirm tip, and a sale of more than is held; a boost card used, and
/// its bonus in the match room.
/// </summary>
public class BagTests : ServerTests
{
    const string Bag = "contentLayer/PanelBag/bg/";

    [Fact]
    public void SellingAStackRaisesTheCoinsByItsPriceAndEmptiesTheEntry()
    {
        Role role = CreateRoleAndEnter("bea", "Bea");
        lock (mServer.Sync)
            mServer.Game.Grant(role, new[] { new Attachment { item_id = 7001, item_cnt = 2 }, new Attachment { item_id = 8001, item_cnt = 1 } }, false);
        // The bag is opened only after the grant has reached the client's BagModel.
        Assert.True(Until(() => BagModel.Bag.Any(i => i.item_id == 8001)));
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/bottom/bg/btnGroup/btnBag"));
        Assert.True(Until(() => UIManager.IsOpen<PanelBag>()));
        // The entry is picked by the item id behind its ItemRender, not by its place in the list.
        EventSystem.SimulateClick(Client.Find(Bag + "ItemList/content").GetComponentsInChildren<ItemRender>().Single(r => ((ItemBag)r.m_renderData).item_id == 7001).gameObject);
        Assert.Equal("改名卡", Client.Text(Bag + "ItemInfo/Name"));
        Assert.Equal("50", Client.Text(Bag + "ItemInfo/Sell/Val"));

        EventSystem.SimulateClick(Client.Find(Bag + "ItemInfo/BtnSell"));
        Assert.True(Until(() => UIManager.IsOpen<PanelBagOperate>()));
        // One press takes the count to the whole stack of 2, so the confirm label reads 2 × 50 =
        // 100.
        EventSystem.SimulateClick(Client.Find("tvLayer/PanelBagOperate/CntSlider/btnInc"));
        Assert.Equal("100", Client.Text("tvLayer/PanelBagOperate/btnConfirm/Text"));
        EventSystem.SimulateClick(Client.Find("tvLayer/PanelBagOperate/btnConfirm"));
        Assert.True(Until(() => Client.Find("tipLayer/PanelTip/bg/btnGroup/btnOK") != null));
        EventSystem.SimulateClick(Client.Find("tipLayer/PanelTip/bg/btnGroup/btnOK"));

        Assert.True(Until(() => PlayerSystem.roleData.coin == ServerData.StartCoin + 100), "the coins go up by 2 x 50");
        Assert.DoesNotContain(BagModel.Bag, i => i.item_id == 7001);

        // Selling more than is held is refused and changes nothing.
        ItemBag gift = BagModel.Bag.Single(i => i.item_id == 8001);
        // This asks to sell 2 from a stack of 1.
        BagModel.SellItem(gift.item_uid, 2);
        Assert.True(Until(() => TipShown("道具数量不足")));
        // After the refusal, both the client's entry and the server's coins stay as they were.
        Assert.Equal(1, gift.item_cnt);
        lock (mServer.Sync)
            Assert.Equal(ServerData.StartCoin + 100, role.Data.coin);
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelBag/UnChange/btnBack"));
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
    }

    [Fact]
    public void ABoostCardUsedFromTheBagShowsItsBonusInTheMatchRoom()
    {
        Role role = CreateRoleAndEnter("ben", "Ben");
        lock (mServer.Sync)
            mServer.Game.Grant(role, new[] { new Attachment { item_id = 7203, item_cnt = 1 } }, false);
        Assert.True(Until(() => BagModel.Bag.Any(i => i.item_id == 7203)));
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/bottom/bg/btnGroup/btnBag"));
        Assert.True(Until(() => UIManager.IsOpen<PanelBag>()));
        EventSystem.SimulateClick(Client.Find(Bag + "ItemList/content").GetComponentsInChildren<ItemRender>().Single(r => ((ItemBag)r.m_renderData).item_id == 7203).gameObject);
        EventSystem.SimulateClick(Client.Find(Bag + "ItemInfo/BtnUse"));
        Assert.True(Until(() => Client.Find("tipLayer/PanelTip/bg/btnGroup/btnOK") != null));
        EventSystem.SimulateClick(Client.Find("tipLayer/PanelTip/bg/btnGroup/btnOK"));
        Assert.True(Until(() => TipShown("熟练度加成卡开始生效！")));
        Assert.DoesNotContain(BagModel.Bag, i => i.item_id == 7203);
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelBag/UnChange/btnBack"));
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));

        // The match room shows the mastery bonus alone, its tip the matches left.
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/mid/Battle"));
        Assert.True(Until(() => Client.Find("popLayer/PanelSelectCamp/UnChange/btnSurvivor") != null));
        EventSystem.SimulateClick(Client.Find("popLayer/PanelSelectCamp/UnChange/btnSurvivor"));
        const string Buffs = "popLayer/PanelMatchRoom/UnChange/buffGroup/";
        // The card's bonus shows as x1.5, the same +50% the pressed tip names. The Coin and Exp
        // buffs are not shown at all.
        Assert.True(Until(() => Client.Text(Buffs + "Pro/Text") == "x1.5"));
        Assert.Null(Client.Find(Buffs + "Coin"));
        Assert.Null(Client.Find(Buffs + "Exp"));
        GameObject pro = Client.Find(Buffs + "Pro");
        // The pointer is held down rather than clicked, so the mini tip stays open until
        // SimulatePointerUp.
        PointerEventData press = EventSystem.SimulatePointerDown(pro, Vector2.zero);
        Assert.True(Until(() => Client.Find("tipLayer/PanelMiniTip") != null), "the tip shows while pressed");
        Assert.Contains(Client.Find("tipLayer/PanelMiniTip").GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "<color='#FFD31CFF'>+50%</color> 剩余3场");
        EventSystem.SimulatePointerUp(press, false);
        EventSystem.SimulateClick(Client.Find("popLayer/PanelMatchRoom/UnChange/btnBack"));
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
    }
}
