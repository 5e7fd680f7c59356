using System.Linq;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The mailbox from the hall's mail button against the game server stand-in: the welcome mail's
/// attachment granted once, through the stand-in's rewards, to the bag, the coins and the pop-up.
/// </summary>
public class MailTests : ServerTests
{
    const string Mail = "contentLayer/PanelMail/bg/";

    [Fact]
    public void TakingTheWelcomeMailFillsTheBagOnceAndMarksItTaken()
    {
        Role role = CreateRoleAndEnter("mia", "Mia");
        Assert.NotNull(Client.Find("rootLayer/PanelHall/UnChange/gridGo/btnGroup/btnMail/bubble"));
        EventSystem.SimulateClick(Client.Find("rootLayer/PanelHall/UnChange/gridGo/btnGroup/btnMail"));
        Assert.True(Until(() => Client.Text(Mail + "mailList/content/mailItem(Clone)/txtTitle") == "欢迎来到游戏"));
        EventSystem.SimulateClick(Client.Find(Mail + "mailList/content/mailItem(Clone)"));
        Assert.True(Until(() => Client.Find(Mail + "Right/Detail/btnGroup/btnReceive") != null));
        EventSystem.SimulateClick(Client.Find(Mail + "Right/Detail/btnGroup/btnReceive"));

        Assert.True(Until(() => UIManager.IsOpen<PanelRewardItemTip>()), "the reward pop-up shows");
        Assert.True(Until(() => Client.Find(Mail + "Right/Detail/btnGroup/btnDelete") != null), "the mail is taken");
        Assert.Equal(ServerData.StartCoin + 500, PlayerSystem.roleData.coin);
        Assert.Equal(2, BagModel.Bag.Single(i => i.item_id == 7001).item_cnt);
        lock (mServer.Sync)
            Assert.True(role.Mails.Single().is_take);

        // A second take of the same attachment is refused and gives nothing.
        MailManager.ReceiveMail(MailManager.mSystemMailList.Single());
        Assert.True(Until(() => TipShown("附件已领取")));
        Assert.Equal(2, BagModel.Bag.Single(i => i.item_id == 7001).item_cnt);
        lock (mServer.Sync)
            Assert.Equal(ServerData.StartCoin + 500, role.Data.coin);
        EventSystem.SimulateClick(Client.Find("tipLayer/PanelRewardItemTip/bg/btnOK"));
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMail/UnChange/btnBack"));
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
    }
}
