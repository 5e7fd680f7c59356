using System;
using System.Linq;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The sign-in (SignInManager, PanelNewbieSignIn, PanelMonthSign) against the game server stand-in.
/// </summary>
public class SignInTests : ServerTests
{
    const string Newbie = "tvLayer/PanelNewbieSignIn/bg/";
    const string Month = "tvLayer/PanelMonthSign/bg/";
    const string Coin = "rootLayer/PanelHall/UnChange/gridGo/moneyGroup/Coin/Num";

    [Fact]
    public void TheHallOpensTheNewbieSignInOnceAndADaysSignInIsTakenOnce()
    {
        // Assigned inside the lambda so the role is kept while Errors watches the login for error
        // lines.
        Role role = null;
        Assert.Empty(Errors(() => role = CreateRoleAndEnter("sam", "Sam")));
        Assert.True(Until(() => UIManager.IsOpen<PanelNewbieSignIn>()), "the newbie sign-in opens on entering the hall");
        Assert.Equal("签到", Client.Text(Newbie + "btnSignIn/Text"));
        EventSystem.SimulateClick(Client.Find(Newbie + "btnSignIn"));
        // The coin text reads 1100 only once day 1's 100 coins are added to the new role's.
        Assert.True(Until(() => !UIManager.IsOpen<PanelNewbieSignIn>() && Client.Text(Coin) == "1100"), "day 1's 100 coins");

        // The hall shown again does not open it again; the goto action does, with today signed.
        UIManager.ShowPanel<PanelMain>();
        // Thirty frames give the hall time to reopen the panel, so the check below means it really
        // stays shut.
        Client.Frames(30);
        Assert.False(UIManager.IsOpen<PanelNewbieSignIn>());
        UIManager.GotoPanel("newbieSignIn");
        Assert.True(Until(() => Client.Text(Newbie + "btnSignIn/Text") == "已签到"));
        // Sent past the panel, so the refusal comes from the server's own same-day check.
        NetLayer.Send(new tos_player_newbie_signin { index = 2 });
        Assert.True(Until(() => TipShown("今天已签到")), "a second sign-in the same day is refused");
        lock (mServer.Sync)
        {
            // Only day 1 is recorded and the coins are unchanged, so neither refusal reached the
            // role.
            Assert.Equal(new[] { 1 }, role.NewbieDays);
            Assert.Equal(1100, role.Data.coin);
        }
    }

    [Fact]
    public void TheMonthSignInTakesTodayOnceAndAnEarlierDayOnlyForItsPrice()
    {
        Role role = CreateRoleAndEnter("mia", "Mia");
        UIManager.GotoPanel("dailySignIn");
        Assert.True(Until(() => UIManager.IsOpen<PanelMonthSign>()));
        int today = TimeUtil.GetNowTime().Day;
        EventSystem.SimulateClick(Day(today));
        Assert.True(Until(() => Day(today).transform.Find("checked").gameObject.activeSelf), "today is signed");
        Assert.Equal("1", Client.Text(Month + "Right/month_total/Text"));
        NetLayer.Send(new tos_player_daily_signin { index = today });
        Assert.True(Until(() => TipShown("这一天已签到")));
        // One signed day is short of the seven asked for, so this claim is refused.
        SignInManager.MonthSignIn(7);
        Assert.True(Until(() => TipShown("签到天数不足")), "the 7-day total is not reached");

        // An earlier day is re-signed for its price (10 diamonds): refused without them, taken with them.
        int earlier = today == 1 ? 0 : today - 1;
        // On the first of the month earlier is 0, this part is skipped and the final check expects
        // today alone.
        if (earlier > 0)
        {
            // Adding minus the balance leaves zero diamonds, so the first re-sign must fail.
            lock (mServer.Sync)
                mServer.Game.AddMoney(role, "diamond", -role.Data.diamond);
            // The empty date makes Day pick, by index earlier - 1, among unsigned cells showing an
            // icon; on the 5th it takes the fourth.
            EventSystem.SimulateClick(Day(earlier, ""));
            Assert.True(Until(() => ResignTip() != null), "the price is asked first");
            EventSystem.SimulateClick(ResignTip());
            Assert.True(Until(() => TipShown("钻石不足")), "refused without diamonds");
            lock (mServer.Sync)
                mServer.Game.AddMoney(role, "diamond", 10);
            EventSystem.SimulateClick(Day(earlier, ""));
            Assert.True(Until(() => ResignTip() != null), "asked again");
            EventSystem.SimulateClick(ResignTip());
            Assert.True(Until(() => Client.Text(Month + "Right/month_total/Text") == "2"), "the earlier day is signed");
        }
        lock (mServer.Sync)
        {
            Assert.Equal(new[] { today, earlier }.Where(d => d > 0), role.MonthDays);
            // The 10 diamonds added are spent on the re-sign; on the 1st the new role is expected
            // to hold none.
            Assert.Equal(0, role.Data.diamond);
        }
    }

    /// <summary>The OK button of the tip that asks the re-sign price of 10 diamonds.</summary>
    static UnityEngine.GameObject ResignTip() =>
        UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.text == "是否花费10钻石进行补签?" && t.gameObject.activeInHierarchy)
            .Select(t => t.transform.parent.parent.Find("btnGroup/btnOK").gameObject).FirstOrDefault();

    /// <summary>The month grid's cell of a day, by its date text (a late day unsigned shows none).</summary>
    static UnityEngine.GameObject Day(int day, string date = null) =>
        Client.Find(Month + "SignDataGrid/content").GetComponentsInChildren<ItemMonthSignIn>()
            .Where(i => i.transform.Find("date").GetComponent<UnityEngine.UI.Text>().text == (date ?? day.ToString()) && (date == null || i.transform.Find("icon").gameObject.activeSelf)).ElementAt(date == null ? 0 : day - 1).gameObject;
}
