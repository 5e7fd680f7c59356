/*
 * Tests friends, renaming and daily gifts through the client against the in-process server.
 * OtherPlayer logs a second account in over a raw NetConnect, so the server sees two online roles.
 * Tests act on the client UI and check the results in the server's Roles and Mails under
 * mServer.Sync, or check what the raw connection receives. Each test that makes a second player
 * closes its connection in finally.
 */
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Friends and the profile from the hall against the game server stand-in, with a second player
/// logged in at wire level as another account.
/// </summary>
public class FriendTests : ServerTests
{
    const string Friend = "contentLayer/PanelFriend/bg/";
    const string Overall = "popLayer/PanelPlayerInfo/bg/PanelCareerOverall/Top/";

    /// <summary>A role made at wire level by another account, left online.</summary>
    internal static NetConnect OtherPlayer(GameServer server, string account, string name)
    {
        // Verify, create and enter are sent in order over the raw connection; enter needs the
        // role's id, which only the server assigns.
        var other = new NetConnect();
        Assert.True(other.Connect("127.0.0.1", server.Port));
        other.Send(new tos_login_verify { sdkplat = "none", ext_info = "", plat_uid = "", account = account, other_info = new CDict() });
        other.Send(new tos_login_create { name = name });
        // Role creation is asynchronous, so this waits until the server lists a role with the name
        // before reading its id.
        Assert.True(Until(() => { lock (server.Sync) return server.Game.Roles.Any(r => r.Data.name == name); }));
        long id;
        lock (server.Sync)
            id = server.Game.Roles.Single(r => r.Data.name == name).Id;
        other.Send(new tos_login_enter_game { id = id });
        return other;
    }

    [Fact]
    public void AFollowShowsInTheOtherAccountsFansList()
    {
        var bob = OtherPlayer(mServer, "bob", "Bob");
        try
        {
            Role alice = CreateRoleAndEnter("alice", "Alice");
            bob.Send(new tos_friend_follow_player { playerId = alice.Id });
            // Waits until Bob's follow of Alice is stored on the server before the client asks for
            // its lists again.
            Assert.True(Until(() => { lock (mServer.Sync) return mServer.Game.Roles.Single(r => r.Data.name == "Bob").Follows.Contains(alice.Id); }));
            // The lists are asked for again 10 s after the last request (at login).
            Client.Frames(301);
            EventSystem.SimulateClick(Client.Find("rootLayer/PanelHall/UnChange/gridGo/btnGroup/btnFriend"));
            Assert.True(Until(() => UIManager.IsOpen<PanelFriend>()));
            EventSystem.SimulateClick(Client.Find(Friend + "tabGroup/tabFans"));
            // Bob is the only fan, so the single cloned row is his.
            Assert.True(Until(() => Client.Text(Friend + "viewFriend/friendList/content/friendItem(Clone)/txtName") == "Bob"), "Bob is a fan");
            Assert.Equal("关注", Client.Text(Friend + "viewFriend/friendList/content/friendItem(Clone)/btnFollow/Label"));
            // Following back makes them friends; Bob, online, is told.
            EventSystem.SimulateClick(Client.Find(Friend + "viewFriend/friendList/content/friendItem(Clone)/btnFollow"));
            Assert.True(Until(() => FriendModel.IsFriend(FriendModel.mFansList.Single().playerId)));
            toc_friend_update_data update = null;
            // The ?? keeps the first update once found; any other message Recv returns fails the
            // cast and is dropped.
            Assert.True(Until(() => (update = update ?? bob.Recv() as toc_friend_update_data) != null), "Bob gets the update");
            Assert.True(update.data.isFriend);
            EventSystem.SimulateClick(Client.Find("contentLayer/PanelFriend/UnChange/btnBack"));
            Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
        }
        finally
        {
            bob.Close();
        }
    }

    [Fact]
    public void RenameRefusesAFilteredNameAndTakesACard()
    {
        Role role = CreateRoleAndEnter("rita", "Rita");
        lock (mServer.Sync)
            mServer.Game.Grant(role, new[] { new Attachment { item_id = 7001, item_cnt = 1 } }, false);
        Assert.True(Until(() => ItemDataManager.GetBagItemsByType("ITEM", "RENAMECARD").Count == 1));
        EventSystem.SimulateClick(Client.Find(Head + "headPortrait"));
        Assert.True(Until(() => Client.Text(Overall + "txtName") == "Rita"), "the profile opens");
        EventSystem.SimulateClick(Client.Find(Overall + "btnChangeName"));
        Assert.True(Until(() => UIManager.IsOpen<PanelChangeName>()));
        var input = Client.Find("tvLayer/PanelChangeName/bg/InputField").GetComponent<InputField>();
        input.SimulateTyping("gm01");
        EventSystem.SimulateClick(Client.Find("tvLayer/PanelChangeName/bg/btnConfirm"));
        // The first name is refused by the name filter and the panel stays open for a second try.
        Assert.True(Until(() => TipShown("昵称包含敏感词")));
        input.SimulateTyping("Rosa");
        EventSystem.SimulateClick(Client.Find("tvLayer/PanelChangeName/bg/btnConfirm"));
        Assert.True(Until(() => Client.Text(Overall + "txtName") == "Rosa" && !UIManager.IsOpen<PanelChangeName>()), "the new name shows");
        Assert.Equal("Rosa", Client.Text(Head + "name"));
        // A successful rename must consume item 7001 from the role on the server.
        lock (mServer.Sync)
            Assert.DoesNotContain(role.Items, i => i.item_id == 7001);
        EventSystem.SimulateClick(Client.Find("tipLayer/PanelTip/bg/btnGroup/btnOK"));
        EventSystem.SimulateClick(Client.Find("popLayer/PanelPlayerInfo/bg/btnClose"));
        Assert.True(Until(() => !UIManager.IsOpen<PanelPlayerInfo>()));
    }

    [Fact]
    public void TheDailyGiftGoesAsAGiftMailAndStopsAtTheDailyLimit()
    {
        var bob = OtherPlayer(mServer, "bob", "Bob");
        try
        {
            Role gus = CreateRoleAndEnter("gus", "Gus");
            Role bobRole;
            lock (mServer.Sync)
                bobRole = mServer.Game.Roles.Single(r => r.Data.name == "Bob");
            EventSystem.SimulateClick(Client.Find("rootLayer/PanelHall/UnChange/gridGo/btnGroup/btnFriend"));
            EventSystem.SimulateClick(Client.Find(Friend + "tabGroup/tabRcmnd"));
            // Bob is online and not yet followed, so he is offered in the recommendations.
            Assert.True(Until(() => Client.Text(Friend + "viewRcmnd/rcmndList/content/rcmndItem(Clone)/txtName") == "Bob"));
            EventSystem.SimulateClick(Client.Find(Friend + "viewRcmnd/rcmndList/content/rcmndItem(Clone)/btnFollow"));
            Assert.True(Until(() => FriendModel.IsFollow(bobRole.Id)));
            EventSystem.SimulateClick(Client.Find(Friend + "tabGroup/tabFollow"));
            string daily = Friend + "viewFriend/friendList/content/friendItem(Clone)/btnGroup/btnDaily";
            // The daily-gift button is polled for because the follow list refills after the follow
            // is confirmed.
            Assert.True(Until(() => Client.Find(daily) != null));
            EventSystem.SimulateClick(Client.Find(daily));
            Assert.True(Until(() => TipShown("成功向好友赠送金币")));
            lock (mServer.Sync)
            {
                // isDailyGift picks out the gift mail, which must come from Gus and carry
                // DailyGiftCoin of item 6001.
                Mail gift = bobRole.Mails.Single(m => MailManager.isDailyGift(m));
                Assert.Equal(gus.Id, gift.from_id);
                Assert.Equal(ServerData.DailyGiftCoin, gift.attachment.Single(a => a.item_id == 6001).item_cnt);
            }
            Assert.True(Until(() => FriendModel.SedDailyGift == 1));

            // At the day's limit the client sends no more.
            lock (mServer.Sync)
                gus.DailyGiftsSent = FriendModel.SedDailyGiftLimit;
            FriendModel.RequestDailyGiftInfo();
            Assert.True(Until(() => !FriendModel.CanSendDailyGift()));
            // Sending through the model bypasses the UI, so the server's refusal tip is what gets
            // checked.
            FriendModel.SendDailyGift(bobRole.Id);
            Assert.True(Until(() => TipShown("金币赠送数量超过限制")));
            // Waiting frames before counting mails lets a wrongly accepted gift arrive, so
            // Assert.Single would catch it.
            Client.Frames(30);
            lock (mServer.Sync)
                Assert.Single(bobRole.Mails, m => MailManager.isDailyGift(m));
            EventSystem.SimulateClick(Client.Find("contentLayer/PanelFriend/UnChange/btnBack"));
            Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
        }
        finally
        {
            bob.Close();
        }
    }
}
