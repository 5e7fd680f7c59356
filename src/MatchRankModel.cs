/*
 * Keeps ranked-match state and time rules as static members behind a singleton that is created on
 * first use. The private HandleProto overloads turn incoming ranked-match messages into a popup or
 * GameDispatcher events. The last-results message appends fights not seen before to the shared
 * m_resultsList, which the matching panel later drains from the front. The other helpers check the
 * current clock through TimeUtil against season config lines. isInTimeLimit and GetNextTime both
 * rebuild cfg.TimeLimitStamp from the workday or rest-day window strings, so each call overwrites
 * what the other left there.
 */
using System;
using System.Collections.Generic;

public class MatchRankModel
{
    /// <summary>
    /// The matching panel compares this with a rank line's GroupId: equal means the top group,
    /// which gets a star and no level suffix.
    /// </summary>
    public static int MaxRankLevel = 7;

    private static MatchRankModel mInstace;

    /// <summary>
    /// Shared queue of pending result records. The last-results handler appends to it without
    /// duplicates, and the matching panel removes entries from index 0. Entries are stored as
    /// object, so readers cast them.
    /// </summary>
    public static List<object> m_resultsList = new List<object>();
    
    public object GetRankResult()
    {
        // Throws ArgumentOutOfRangeException when the list is empty, so check Count first.
        return m_resultsList[0];
    }
    /// <summary>
    /// 当前实例
    /// </summary>
    public static MatchRankModel Instance
    {
        get
        {
            // Created on first access and reused after that.
            return mInstace ?? (mInstace = new MatchRankModel());
        }
    }
    /// <summary>
    /// 构造函数，私有化防止被外部实例
    /// </summary>
    private MatchRankModel()
    {
        
    }
    
    private static void HandleProto(toc_rank_season proto)
    {        
        // Opens the season panel with the message as its only parameter.
        UIManager.PopPanel<PanelRankSeason>(new object[] { proto }, false, null, false, LayerType.Chat, false, 0.5f);
    }

    private static void HandleProto(toc_rank_result proto)
    {
        GameDispatcher.Dispatch<toc_rank_result>("rank_game_score",proto);
    }

    private static void HandleProto(toc_rank_upgrade_state proto)
    {
        // Passes the id and the state converted to int as two separate event arguments, not the
        // whole message.
        GameDispatcher.Dispatch("rank_game_upgrade_state", proto.id, (int)proto.state);
    }

    private static void HandleProto(toc_rank_upgrade_result proto)
    {
        GameDispatcher.Dispatch<toc_rank_upgrade_result>("rank_game_upgrade_score", proto);
    }

    private static void HandleProto(toc_rank_last_result proto)
    {
        // Skips any fight_id already queued, so a repeated list never queues the same fight twice.
        // The record event fires even when nothing was added.
        for (int i = 0; i < proto.list.Length; ++i)
        {
            if (!IsContains(proto.list[i].fight_id))
            {
                m_resultsList.Add(proto.list[i]);
            }          
        }
        GameDispatcher.Dispatch("rank_game_score_record");
    }

    private static bool IsContains(uint id)
    {
        for (int i = 0; i < m_resultsList.Count; ++i)
        {           
            // Linear scan that reads each stored entry as toc_rank_result and compares its
            // fight_id.
            if((m_resultsList[i] as toc_rank_result).fight_id == id)
            {
                return true;
            }
        }

        return false;
    }

    public static bool isInTimeLimit(ConfigRankSeasonLine cfg, int nowTime)
    {
        bool isRestTime = false;
        // Saturday, Sunday or any day in the vacation config uses RestDayLimitTime; every other
        // day uses WorkdayLimitTime.
        DateTime nowDate = TimeUtil.GetTime(nowTime);

        //判斷是否休息時間
        if(nowDate.DayOfWeek == DayOfWeek.Sunday || nowDate.DayOfWeek == DayOfWeek.Saturday ||
            IsVacationDay(nowTime))
        { 
            isRestTime = true;
        }

        // TimeLimitStamp is rebuilt on each call from today's date and the day type of nowTime.
        cfg.TimeLimitStamp = null;
        if(cfg.TimeLimitStamp == null)
        {
            //初始化每个时间段的时间戳
            var timeLimitStrings = isRestTime ? cfg.RestDayLimitTime : cfg.WorkdayLimitTime;
            cfg.TimeLimitStamp = new int[timeLimitStrings.Length * 2];
            for (int i = 0; i < timeLimitStrings.Length; i++)
            {                
                // Each window string is "start#end" with times written as HHMM integers. For
                // "930#1130", 930/100 = 9 and 930%100 = 30 give 9:30, and the end part gives
                // 11:30.
                var start = TimeUtil.GetTodayTime(int.Parse(timeLimitStrings[i].Split('#')[0]) / 100
                    , int.Parse(timeLimitStrings[i].Split('#')[0]) % 100);
                var end = TimeUtil.GetTodayTime(int.Parse(timeLimitStrings[i].Split('#')[1]) / 100
                  , int.Parse(timeLimitStrings[i].Split('#')[1]) % 100);

                // Stamps are stored in pairs, start at 2i and end at 2i+1, which the check loop
                // below walks in steps of two.
                cfg.TimeLimitStamp[2 * i] = TimeUtil.GetTimeStamp(start);
                cfg.TimeLimitStamp[2 * i + 1] = TimeUtil.GetTimeStamp(end);
            }
        }

        for (int i = 0; i < cfg.TimeLimitStamp.Length; i+=2)
        {
            // Both ends are inclusive, so a time equal to the end stamp still counts as open. With
            // no windows configured, the result is false.
            if(nowTime >= cfg.TimeLimitStamp[i] && nowTime <= cfg.TimeLimitStamp[i+1])
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// 是否假日
    /// </summary>
    public static bool IsVacationDay(int time)
    {
        var vacConfig = Logic.ConfigMgr.GetTextCfg<ConfigRankVacation>();
        for (int i = 0; i < vacConfig.All.Length; ++i)
        {
            // True when any configured vacation Day falls on the same day as time, according to
            // TimeUtil.IsSameDay.
            if(TimeUtil.IsSameDay(time,vacConfig.All[i].Day))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 下一次开放时间点
    /// </summary>
    public static string GetNextTime(ConfigRankSeasonLine cfg)
    {
        string nextTime = "";

        bool isRestTime = false;
        int nowStamp = TimeUtil.GetNowTimeStamp();
        DateTime nowDate = TimeUtil.GetTime(TimeUtil.GetNowTimeStamp());

        //判斷是否休息時間
        if (nowDate.DayOfWeek == DayOfWeek.Sunday || nowDate.DayOfWeek == DayOfWeek.Saturday ||
            IsVacationDay(TimeUtil.GetNowTimeStamp()))
        {
            isRestTime = true;
        }

        // Uses the same rest-day selection and stamp rebuild as isInTimeLimit, based on the
        // current time.
        var timeLimitStrings = isRestTime ? cfg.RestDayLimitTime : cfg.WorkdayLimitTime;
        cfg.TimeLimitStamp = null;
        if (cfg.TimeLimitStamp == null)
        {
            //初始化每个时间段的时间戳          
            cfg.TimeLimitStamp = new int[timeLimitStrings.Length * 2];
            for (int i = 0; i < timeLimitStrings.Length; i++)
            {
                var start = TimeUtil.GetTodayTime(int.Parse(timeLimitStrings[i].Split('#')[0]) / 100
                    , int.Parse(timeLimitStrings[i].Split('#')[0]) % 100);
                var end = TimeUtil.GetTodayTime(int.Parse(timeLimitStrings[i].Split('#')[1]) / 100
                  , int.Parse(timeLimitStrings[i].Split('#')[1]) % 100);

                cfg.TimeLimitStamp[2 * i] = TimeUtil.GetTimeStamp(start);
                cfg.TimeLimitStamp[2 * i + 1] = TimeUtil.GetTimeStamp(end);
            }
        }

        for (int i = 0; i < cfg.TimeLimitStamp.Length; i+=2)
        {
            // Takes the first window in config order whose start is still ahead, even while now
            // lies inside an earlier window.
            if(nowStamp < cfg.TimeLimitStamp[i])
            {
                // The hour is the start value divided by 100 and the minutes are the last two
                // characters of its text, so "0800" becomes "8:00" and "930" becomes "9:30".
                nextTime = string.Format("{0}:{1}" ,int.Parse(timeLimitStrings[i/2].Split('#')[0]) / 100
                 , timeLimitStrings[i/2].Split('#')[0].Remove(0, timeLimitStrings[i/2].Split('#')[0].Length - 2));
                break;
            }
        }

        //如果還沒有值，說明是過了今天的最後一塊時間，所以得認為是拿第二天的
        if(ExtendFuncHelper.IsNullOrEmpty(nextTime))
        {
            // When no window starts later today, it looks 86400 seconds ahead, classifies that day
            // as a workday or rest day, and reports that day's first window start.
            int nextDayStamp = TimeUtil.GetNowTimeStamp() + 60 * 60 * 24;
            DateTime nowDate2 = TimeUtil.GetTime(nextDayStamp);

            //判斷是否休息時間
            isRestTime = false;
            if (nowDate2.DayOfWeek == DayOfWeek.Sunday || nowDate2.DayOfWeek == DayOfWeek.Saturday ||
                IsVacationDay(nextDayStamp))
            {
                isRestTime = true;
            }

            var timeLimitStrings2 = isRestTime ? cfg.RestDayLimitTime : cfg.WorkdayLimitTime;
            nextTime = string.Format("{0}:{1}", int.Parse(timeLimitStrings2[0].Split('#')[0]) / 100
                 , timeLimitStrings2[0].Split('#')[0].Remove(0, timeLimitStrings2[0].Split('#')[0].Length - 2));
        }
        return nextTime;
    }

    public static int LeftDays(ConfigRankSeasonLine cfg)
    {
        DateTime nowDate = TimeUtil.GetTime(TimeUtil.GetNowTimeStamp());
        // Counts whole calendar days between the two dates, ignoring time of day. The result is
        // negative once the end date has passed.
        return (TimeUtil.GetTime(cfg.EndTime).Date - nowDate.Date).Days;
    }
    
    public static ConfigRankSeasonLine GetNowSeason(ConfigRankSeasonLine[] All)
    {
        ConfigRankSeasonLine season = null;
        int nowStamp = TimeUtil.GetNowTimeStamp();
        // There is no break, so if several seasons contain now, the last one in array order wins.
        // The result is null when none does.
        for (int i = 0; i < All.Length; ++i)
        {
            if(nowStamp >= All[i].StartTime && nowStamp <= All[i].EndTime)
            {
                season = All[i];
            }
        }
        return season;
    }

    public static bool IsInSeason(ConfigRankSeasonLine[] All)
    {
        ConfigRankSeasonLine season = null;
        int nowStamp = TimeUtil.GetNowTimeStamp();
        for (int i = 0; i < All.Length; ++i)
        {
            // Same containment test as GetNowSeason, reduced to whether any season matched.
            if (nowStamp >= All[i].StartTime && nowStamp <= All[i].EndTime)
            {
                season = All[i];
            }
        }

        return season != null;
    }

    public static string NextSeasonOpenTime(ConfigRankSeasonLine[] All)
    {
        string openTime = "未";
        int nowStamp = TimeUtil.GetNowTimeStamp();
        for (int i = 0; i < All.Length; ++i)
        {
            // Returns the first season in array order that has not started yet, formatted as
            // month.day without padding (for example 3.5 for March 5). The fixed text above is
            // returned when no season is pending.
            if (nowStamp < All[i].StartTime)
            {
                var date = TimeUtil.GetTime(All[i].StartTime);
                return string.Format("{0}.{1}", date.Month, date.Day);
            }
        }
        return openTime;
    }
}
