/*
 * Exercises the friends panel's feedback and FAQ tabs and the report panel, clicking through the
 * client against the in-process server. The complaint test follows the typed text to the server's
 * Complaints list and then checks that the emptied field blocks a second send. The report test
 * listens for the "battle_report" event that PanelReport dispatches. Server state is read under
 * mServer.Sync.
 */
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Feedback and the FAQ from the friends panel's tabs, against the game server stand-in.
/// </summary>
public class FeedbackTests : ServerTests
{
    const string Advice = "contentLayer/PanelFriend/bg/viewAdvice/";

    [Fact]
    public void AComplaintReachesTheStandInWithItsText()
    {
        Role role = CreateRoleAndEnter("fay", "Fay");
        EventSystem.SimulateClick(Client.Find("rootLayer/PanelHall/UnChange/gridGo/btnGroup/btnFriend"));
        Assert.True(Until(() => UIManager.IsOpen<PanelFriend>()));
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelFriend/bg/tabGroup/tabAdvice"));
        Assert.True(Until(() => Client.Find(Advice + "btnSend") != null));
        EventSystem.SimulateClick(Client.Find(Advice + "typeGroup/tgLag"));
        Client.Find(Advice + "InputField").GetComponent<InputField>().SimulateTyping("the hall stutters");
        EventSystem.SimulateClick(Client.Find(Advice + "btnSend"));
        Assert.True(Until(() => TipShown("反馈成功，感谢您的参与")));
        Complaint sent = null;
        // The complaint is captured inside the polled lambda while the lock is held, so the later
        // asserts read the object the server stored.
        Assert.True(Until(() => { lock (mServer.Sync) return (sent = mServer.Game.Complaints.SingleOrDefault()) != null; }));
        Assert.Equal(role.Id, sent.RoleId);
        // The lag toggle was the type picked above, and it arrives as type 3.
        Assert.Equal(3, sent.Type);
        // StartsWith is used because the client appends an fps tag after the typed text.
        Assert.StartsWith("the hall stutters【fps:", sent.Content);

        // The field is emptied, so a second send is refused.
        Assert.Equal("", Client.Text(Advice + "InputField"));
        EventSystem.SimulateClick(Client.Find(Advice + "btnSend"));
        Assert.True(Until(() => TipShown("反馈内容不能为空")));
        // These frames give any wrongly sent complaint time to reach the server, so Assert.Single
        // below would catch it.
        Client.Frames(30);
        lock (mServer.Sync)
            Assert.Single(mServer.Game.Complaints);

        // The FAQ lists the platform's common questions and answers the first.
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelFriend/bg/tabGroup/tabFAQ"));
        Assert.True(Until(() => Client.Text("contentLayer/PanelFriend/bg/viewFAQ/answer/content/txtContent") == Logic.ConfigMgr.GetTextCfg<ConfigFAQ>()[1].Answer));
        Assert.Equal(3, Client.Find("contentLayer/PanelFriend/bg/viewFAQ/questionList/content").transform.childCount - 1);
        EventSystem.SimulateClick(Client.Find("contentLayer/PanelFriend/UnChange/btnBack"));
        Assert.True(Until(() => UIManager.IsOpen<PanelMain>()));
    }

    [Fact]
    public void AReportTakesOneOrTwoReasonsAndDispatchesBattleReport()
    {
        // The listener is attached before the panel opens and removed in finally, so a failed
        // assert cannot leave it on GameDispatcher.
        long reported = 0;
        EventCallback<long> onReport = id => reported = id;
        GameDispatcher.AddEventListener<long>("battle_report", onReport);
        try
        {
            // As a row of the match's results opens it.
            UIManager.PopPanel<PanelReport>(new object[] { 10042L });
            Assert.True(Until(() => UIManager.IsOpen<PanelReport>()));
            string bg = "popLayer/PanelReport/bg/";
            // Submitting with no reason ticked dispatches nothing, so reported stays 0.
            EventSystem.SimulateClick(Client.Find(bg + "btnSubmit"));
            Client.Frames(5);
            Assert.Equal(0, reported);
            EventSystem.SimulateClick(Client.Find(bg + "item1"));
            EventSystem.SimulateClick(Client.Find(bg + "item2"));
            // Once two reasons are ticked, the third toggle turns non-interactable.
            Assert.False(Client.Find(bg + "item3").GetComponent<Toggle>().interactable);
            EventSystem.SimulateClick(Client.Find(bg + "btnSubmit"));
            // Checked straight after the click without Until, so the event has to be dispatched
            // synchronously and carry the id given to PopPanel.
            Assert.Equal(10042L, reported);
            Assert.True(Until(() => Client.Text("tipLayer/PanelTip/bg/tipDesc/txtContent") == "您的举报已经成功发送"));
            Assert.False(UIManager.IsOpen<PanelReport>());
            EventSystem.SimulateClick(Client.Find("tipLayer/PanelTip/bg/btnGroup/btnOK"));
        }
        finally
        {
            GameDispatcher.RemoveEventListener<long>("battle_report", onReport);
        }
    }
}
