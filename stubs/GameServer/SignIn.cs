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
    /// <summary>Today's date in local time, as the client's TimeUtil dates days.</summary>
    static DateTime LocalToday => TimeUtil.GetTime(Now).Date;

    void SignInData(Session s, Role r)
    {
        if (r.NewbieStart == 0)
            r.NewbieStart = TimeUtil.GetTimeStamp(LocalToday);
        s.Send(new toc_player_signin_data { newbie_signin = NewbieData(r), daily_signin = MonthData(r), month_reward = r.MonthRewardsTaken.ToArray() });
    }

    SigninData NewbieData(Role r)
    {
        int end = r.NewbieStart + ServerData.NewbieSignInWindowDays * 86400 - 1;
        bool signedToday = r.NewbieLastSign != 0 && TimeUtil.GetTime(r.NewbieLastSign).Date == LocalToday;
        return new SigninData
        {
            days = r.NewbieDays.ToArray(), curDay = r.NewbieDays.Count + (signedToday ? 0 : 1), startTime = r.NewbieStart, endTime = end,
            canSignin = !signedToday && r.NewbieDays.Count < PanelNewbieSignIn.SIGNIN_NUM && Now <= end,
        };
    }

    SigninData MonthData(Role r)
    {
        DateTime today = LocalToday;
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

    /// <summary>The sign-in table's row of a type for a day (newbie and daily: the day; month: the
    /// signed-day total), in force now; null when there is none.</summary>
    static ConfigSignInLine SignInLine(string type, int param) =>
        Logic.ConfigMgr.GetTextCfg<ConfigSignIn>().All.FirstOrDefault(l => l.Type == type && l.Param == param && Now >= l.TimeStart && Now < l.TimeEnd);

    void NewbieSignIn(Session s, Role r, int index)
    {
        if (r.NewbieStart == 0)
            r.NewbieStart = TimeUtil.GetTimeStamp(LocalToday);
        SigninData data = NewbieData(r);
        ConfigSignInLine line = SignInLine(SignInManager.NEWBIE, index);
        string refusal = !data.canSignin ? "今天已签到" : index != r.NewbieDays.Count + 1 || line == null ? "签到天数不对" : null;
        if (refusal != null)
        {
            Error(s, "player", "newbie_signin", refusal, 1);
            return;
        }
        r.NewbieDays.Add(index);
        r.NewbieLastSign = Now;
        GrantReward(r, line.Reward);
        s.Send(new toc_player_newbie_signin { index = index, data = NewbieData(r) });
    }

    /// <summary>Signs a day of this month: today, or an earlier day re-signed for the row's price.</summary>
    void DailySignIn(Session s, Role r, tos_player_daily_signin m)
    {
        int today = MonthData(r).curDay;
        ConfigSignInLine line = SignInLine(SignInManager.DAILY, m.index);
        string refusal = line == null || m.index > today ? "还不能签到这一天"
            : r.MonthDays.Contains(m.index) ? "这一天已签到"
            : m.index < today && !m.isResign ? "这一天只能补签" : null;
        string money = m.index < today ? line.PaySignIn.moneyType.ToString() : null;
        if (refusal == null && money != null && Money(r, money) < line.PaySignIn.price)
            refusal = PlayerSystem.GetMoneyName(line.PaySignIn.moneyType) + "不足";
        if (refusal != null)
        {
            Error(s, "player", "daily_signin", refusal, 1);
            return;
        }
        if (money != null)
            AddMoney(r, money, -line.PaySignIn.price);
        r.MonthDays.Add(m.index);
        GrantReward(r, line.Reward);
        s.Send(new toc_player_daily_signin { index = m.index, data = MonthData(r) });
    }

    /// <summary>Takes the reward of a month total (the row's Param signed days), once a month.</summary>
    void MonthSignInReward(Session s, Role r, int index)
    {
        MonthData(r);
        ConfigSignInLine line = SignInLine(SignInManager.MONTH, index);
        string refusal = line == null ? "没有这个奖励" : r.MonthRewardsTaken.Contains(index) ? "奖励已领取" : r.MonthDays.Count < index ? "签到天数不足" : null;
        if (refusal != null)
        {
            Error(s, "player", "daily_signin_reward", refusal, 1);
            return;
        }
        r.MonthRewardsTaken.Add(index);
        GrantReward(r, line.Reward);
        s.Send(new toc_player_daily_signin_reward { index = index });
    }
}
