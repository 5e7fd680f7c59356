/*
 * Drives the client's event panels by simulated clicks against the in-process game server and
 * checks that an event reward and a redeem code each pay out only once. Each step waits with Until
 * for the server's reply to reach the UI before the next click. Server-side state is read under
 * mServer.Sync.
 */
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Events and redeem codes (PanelEvent and its pages) against the game server stand-in.
/// </summary>
public class EventTests : ServerTests
{
    const string Event = "tvLayer/PanelEvent/bg/";
    const string Redeem = "popLayer/PanelRedeemGift/bg/";

    [Fact]
    public void AnEventsRewardIsTakenOnce()
    {
        Role role = CreateRoleAndEnter("eve", "Eve");
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/right/btnEvent"));
        // Until polls for the claim button rather than clicking at once, because the event list
        // fills in only after the server answers.
        Assert.True(Until(() => Client.Find("popLayer/PanelEventList/bg/EventList/content/2011/btnGet") != null), "the login event is done on the first day");
        EventSystem.SimulateClick(Client.Find("popLayer/PanelEventList/bg/EventList/content/2011/btnGet"));
        Assert.True(Until(() => Client.Text("popLayer/PanelEventList/bg/EventList/content/2011/btnStatus/Label") == "已领取"));
        // Sends a second take request at wire level instead of through the UI, so the server's own
        // refusal is what gets tested.
        NetLayer.Send(new tos_player_take_event_reward { event_id = 2011 });
        Assert.True(Until(() => TipShown("奖励不可领取")), "a second take is refused");
        // The coin total is read after the refused take, so a second grant would show up as a
        // different amount.
        lock (mServer.Sync)
            Assert.Equal(1200, role.Data.coin);
    }

    [Fact]
    public void ARedeemCodeSendsItsGiftByMailOnce()
    {
        Role role = CreateRoleAndEnter("rex", "Rex");
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelMain/right/btnEvent"));
        Assert.True(Until(() => Client.Find(Event + "eventTab/tabGroup/Announce") != null));
        EventSystem.SimulateClick(Client.Find(Event + "eventTab/tabGroup/Announce"));
        Assert.True(Until(() => Client.Find(Event + "eventTheme/content/303") != null));
        EventSystem.SimulateClick(Client.Find(Event + "eventTheme/content/303"));
        Assert.True(Until(() => Client.Find(Redeem + "btnReceive") != null));

        // An unknown code, then a valid one, then the valid one again; the five frames between
        // sends let each reply arrive before the field is retyped.
        foreach (string code in new[] { "NOSUCH", "WELCOME", "WELCOME" })
        {
            Client.Find(Redeem + "InputField").GetComponent<InputField>().SimulateTyping(code);
            EventSystem.SimulateClick(Client.Find(Redeem + "btnReceive"));
            Client.Frames(5);
        }
        Assert.True(Until(() => TipShown("兑换码无效")), "an unknown code is refused");
        Assert.True(Until(() => TipShown("兑换码已使用")), "a used code is refused");
        lock (mServer.Sync)
        {
            // Single requires exactly one gift mail, so the repeated code must not have produced a
            // second one.
            Mail gift = role.Mails.Single(m => m.title == "兑换码礼包");
            Assert.Equal(6002, gift.attachment.Single().item_id);
        }
    }
}
