// Stands in for the game server's sign-in: each role's newbie sign-in (one day a calendar day, for
// PanelNewbieSignIn.SIGNIN_NUM days, inside a window from the role's first sign-in request) and its
// monthly sign-in (the days of this month signed, late days re-signed for the table's price, and the
// month totals' rewards), answered from the role's state and the client's ConfigSignIn table.
using System;
using System.Collections.Generic;
using System.Linq;

public partial class Role
{
    /// <summary>When the role's newbie sign-in window opened (0: not yet).</summary>
    public int NewbieStart;
    /// <summary>The newbie days signed, 1 up, and the time of the last one.</summary>
    public readonly List<int> NewbieDays = new List<int>();
    public int NewbieLastSign;
    /// <summary>The month (year*100+month) that the monthly sign-in state below belongs to.</summary>
    public int SignMonth;
    /// <summary>The days of the month signed, and the month totals whose reward was taken.</summary>
    public readonly List<int> MonthDays = new List<int>();
    public readonly List<int> MonthRewardsTaken = new List<int>();
}

public partial class Game
{
    static DateTime Today => TimeUtil.GetTime(Now).Date;

    void SignInData(Session s, Role r)
    {
        if (r.NewbieStart == 0)
            r.NewbieStart = TimeUtil.GetTimeStamp(Today);
        s.Send(new toc_player_signin_data { newbie_signin = NewbieData(r), daily_signin = MonthData(r), month_reward = r.MonthRewardsTaken.ToArray() });
    }

    SigninData NewbieData(Role r)
    {
        int end = r.NewbieStart + ServerData.NewbieSignInWindowDays * 86400 - 1;
        bool signedToday = r.NewbieLastSign != 0 && TimeUtil.GetTime(r.NewbieLastSign).Date == Today;
        return new SigninData
        {
            days = r.NewbieDays.ToArray(), curDay = r.NewbieDays.Count + (signedToday ? 0 : 1), startTime = r.NewbieStart, endTime = end,
            canSignin = !signedToday && r.NewbieDays.Count < PanelNewbieSignIn.SIGNIN_NUM && Now <= end,
        };
    }

    SigninData MonthData(Role r)
    {
        DateTime today = Today;
        if (r.SignMonth != today.Year * 100 + today.Month)
        {
            r.SignMonth = today.Year * 100 + today.Month;
            r.MonthDays.Clear();
            r.MonthRewardsTaken.Clear();
        }
        return new SigninData
        {
            days = r.MonthDays.ToArray(), curDay = today.Day, canSignin = !r.MonthDays.Contains(today.Day),
            startTime = TimeUtil.GetTimeStamp(new DateTime(today.Year, today.Month, 1)), endTime = TimeUtil.GetTimeStamp(new DateTime(today.Year, today.Month, 1).AddMonths(1)) - 1,
        };
    }
}
