/*
 * Holds the player's sign-in state received from the server and the sign-in config filtered to the
 * current time. Request methods send protos; each HandleProto overload stores its reply,
 * recomputes the red-dot bubbles and dispatches a ui event that PanelMonthSign or
 * PanelNewbieSignIn listens for. Daily and cumulative config lists are cached per day of year and
 * sorted by Param, and the cached daily list is the same instance the month panel pads with nulls.
 */
using System;
using System.Collections.Generic;

class SignInManager
{
    public const string NEWBIE = "newbie";
    public const string DAILY = "daily";
    public const string MONTH = "month";

    public static SigninData mNewbieSignIn;         //新手
    public static SigninData mDailySignIn;          //日签
    /// <summary>
    /// Keys are the cumulative-day thresholds (Param) whose extra reward has been claimed.
    /// </summary>
    public static HashSet<int> mMonthAccRewardTaken = new HashSet<int>();//已领取月累签额外奖励的天数

    static List<ConfigSignInLine> mDailySignInLines;
    static List<ConfigSignInLine> mMonthAccSignInLines;

    /// <summary>
    /// Day of year at which each cached list was built; -1 forces a build on first use.
    /// </summary>
    static int mCacheDoy = -1;
    static int mMonthCacheDoy = -1;

    /// <summary>
    /// Dereferences both sign-in records, so it needs the server data to have arrived. The daily
    /// bubble is lit if today can be signed or any cumulative reward is claimable.
    /// </summary>
    static void SetBubble()
    {
        bool newbieBubble = mNewbieSignIn.canSignin;
        bool dailyBubble = mDailySignIn.canSignin;
        bool monthBubble = false;
        List<ConfigSignInLine> monthTotalCfgs = SignInManager.GetMonthAccSignInLines();
        for(int i=0;i< monthTotalCfgs.Count; ++i)
        {
            int param = monthTotalCfgs[i].Param;
            if(CanTakeMonthAccReward(param))
            {
                monthBubble = true;
                break;
            }
        }
        BubbleManager.SetBubble("DailySignIn", dailyBubble || monthBubble, true);
        BubbleManager.SetBubble("NewbieSignIn", newbieBubble, true);
        EventDataManger.RefreshBubble();
    }

    //向服务器请求签到数据
    public static void RequestSignInData()
    {
        tos_player_signin_data proto = new tos_player_signin_data();
        NetLayer.Send(proto);
    }

    //新手签到
    public static void NewbieSignIn(int _index)
    {
        tos_player_newbie_signin proto = new tos_player_newbie_signin();
        proto.index = _index;
        NetLayer.Send(proto);
    }

    //日常签到
    public static void DailySignIn(int _index, bool _isResign = false)
    {
        tos_player_daily_signin proto = new tos_player_daily_signin();
        proto.index = _index;
        proto.isResign = _isResign;
        NetLayer.Send(proto);
    }

    //月常签到
    public static void MonthSignIn(int _index)
    {
        tos_player_daily_signin_reward proto = new tos_player_daily_signin_reward();
        proto.index = _index;
        NetLayer.Send(proto);
    }

    public static bool CanTakeMonthAccReward(int index)
    {
        // Claimable when not yet taken and the signed-day count has reached the threshold: with 7
        // signed days, index 7 is claimable and index 10 is not.
        return !IsMonthAccRewardTaken(index) && !(mDailySignIn.days.Length < index);
    }

    public static bool IsMonthAccRewardTaken(int index)
    {
        return mMonthAccRewardTaken.Contains(index);
    }

    public static bool IsDailySigned(int day)
    {
        for(int i=0;i< mDailySignIn.days.Length; ++i)
        {
            if(mDailySignIn.days[i] == day)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Null data counts as over; otherwise it is over when now lies outside the start-to-end window
    /// or all SIGNIN_NUM days are signed.
    /// </summary>
    public static bool IsNewbieOver()
    {
        if(mNewbieSignIn == null)
            return true;

        int now = TimeUtil.GetNowTimeStamp();
        bool isOver = (now > mNewbieSignIn.endTime) || (now < mNewbieSignIn.startTime);

        bool isTakenAll = mNewbieSignIn.days.Length == PanelNewbieSignIn.SIGNIN_NUM;
        if(isOver)
        {
            return true;
        }
        return isTakenAll;
    }

    public static void OpenNewbieSignIn()
    {
        if(!IsNewbieOver())
            UIManager.PopPanel<PanelNewbieSignIn>(null, true, layer: LayerType.TV);
        else
        {
            TipsManager.Instance.showTips("新手签到已结束");
        }
    }

    public static void OpenDailySignIn()
    {
        UIManager.PopPanel<PanelMonthSign>(null, true, layer:LayerType.TV);
    }

    static void HandleProto(toc_player_signin_data proto)
    {
        mNewbieSignIn = proto.newbie_signin;
        mDailySignIn = proto.daily_signin;

        // The full-data reply replaces the claimed set rather than merging into it.
        mMonthAccRewardTaken.Clear();
        for (int i=0;i< proto.month_reward.Length; ++i)
        {
            mMonthAccRewardTaken.Add(proto.month_reward[i]);
        }
        SetBubble();
        GameDispatcher.Dispatch("ui_signin_data_update");
    }
  
    static void HandleProto(toc_player_newbie_signin proto)
    {
        mNewbieSignIn = proto.data;
        
        SetBubble();
        GameDispatcher.Dispatch("ui_newbie_signin_update");
    }

    static void HandleProto(toc_player_daily_signin proto)
    {
        mDailySignIn = proto.data;

        SetBubble();
        GameDispatcher.Dispatch("ui_daily_signin_update");
    }

    static void HandleProto(toc_player_daily_signin_reward proto)
    {
        // A single claim reply only adds its index to the set.
        mMonthAccRewardTaken.Add(proto.index);

        SetBubble();

        GameDispatcher.Dispatch("ui_month_acc_signin_update");
    }

    /// <summary>
    /// Returns the first theme picture line whose window holds now, or null if none does.
    /// </summary>
    public static ConfigSignInPicLine GetMonthThemeCfg()
    {
        int now = TimeUtil.GetNowTimeStamp();
        ConfigSignInPicLine monthThemeLine = null;
        ConfigSignInPicLine[] cfgs = Logic.ConfigMgr.GetTextCfg<ConfigSignInPic>().All;
        for (int i = 0; i < cfgs.Length; i++)
        {
            if (cfgs[i].PicType == "MonthTheme" && now >= cfgs[i].TimeStart && now < cfgs[i].TimeEnd)
            {
                monthThemeLine = cfgs[i];
                break;
            }
        }
        return monthThemeLine;
    }
    /// <summary>
    /// Same search as GetMonthThemeCfg, for the BigReward picture type.
    /// </summary>
    public static ConfigSignInPicLine GetBigRewardCfg()
    {
        int now = TimeUtil.GetNowTimeStamp();
        ConfigSignInPicLine bigRewardLine = null;
        ConfigSignInPicLine[] cfgs = Logic.ConfigMgr.GetTextCfg<ConfigSignInPic>().All;
        for (int i = 0; i < cfgs.Length; i++)
        {
            if (cfgs[i].PicType == "BigReward" && now >= cfgs[i].TimeStart && now < cfgs[i].TimeEnd)
            {
                bigRewardLine = cfgs[i];
                break;
            }
        }
        return bigRewardLine;
    }

    public static List<ConfigSignInLine> GetDailySignInLines()
    {
        int now = TimeUtil.GetNowTimeStamp();
        DateTime nowDate = TimeUtil.GetNowTime();
        ConfigSignInLine[] cfgs = Logic.ConfigMgr.GetTextCfg<ConfigSignIn>().All;
        // Rebuilt when no list exists yet or the day of year has changed since the last build;
        // otherwise the cached instance is returned as is, including any placeholders a caller
        // inserted.
        if (mDailySignInLines == null || mCacheDoy != nowDate.DayOfYear)
        {
            mDailySignInLines = new List<ConfigSignInLine>();
            for (int i = 0; i < cfgs.Length; i++)
            {
                if (cfgs[i].Type == DAILY && now >= cfgs[i].TimeStart && now < cfgs[i].TimeEnd)
                {
                    mDailySignInLines.Add(cfgs[i]);
                }
            }
            mDailySignInLines.Sort((ConfigSignInLine a, ConfigSignInLine b) =>
            {
                // Subtracting Params orders lines by ascending Param.
                return a.Param - b.Param;
            });
            mCacheDoy = nowDate.DayOfYear;
        }
        return mDailySignInLines;
    }

    public static ConfigSignInLine GetDailySignInLine(int param)
    {
        List<ConfigSignInLine> lines = GetDailySignInLines();
        for(int i=0;i< lines.Count;++i)
        {
            // Null entries are skipped because the cached list can hold the month panel's leading
            // placeholders.
            if(lines[i] != null && lines[i].Param == param)
            {
                return lines[i];
            }
        }
        return null;
    }

    public static List<ConfigSignInLine> GetMonthAccSignInLines()
    {
        int now = TimeUtil.GetNowTimeStamp();
        DateTime nowDate = TimeUtil.GetNowTime();
        ConfigSignInLine[] cfgs = Logic.ConfigMgr.GetTextCfg<ConfigSignIn>().All;
        // Same per-day caching as the daily list, for cumulative lines of type MONTH.
        if (mMonthAccSignInLines == null || mMonthCacheDoy != nowDate.DayOfYear)
        {
            mMonthAccSignInLines = new List<ConfigSignInLine>();
            for (int i = 0; i < cfgs.Length; i++)
            {
                if (cfgs[i].Type == MONTH && now >= cfgs[i].TimeStart && now < cfgs[i].TimeEnd)
                {
                    mMonthAccSignInLines.Add(cfgs[i]);
                }
            }
            mMonthAccSignInLines.Sort((ConfigSignInLine a, ConfigSignInLine b) =>
            {
                return a.Param - b.Param;
            });
            mMonthCacheDoy = nowDate.DayOfYear;
        }
        return mMonthAccSignInLines;
    }

    public static ConfigSignInLine GetMonthAccLine(int param)
    {
        List<ConfigSignInLine> lines = GetMonthAccSignInLines();
        for(int i=0;i< lines.Count; ++i)
        {
            // Returns null when no line has the given threshold.
            if(lines[i].Param == param)
            {
                return lines[i];
            }
        }
        return null;
    }
}
