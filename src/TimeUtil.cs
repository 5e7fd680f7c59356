using System;

/// <summary>
/// Time helpers. Timestamps are Unix seconds, as the server sends them; DateTime values are in
/// the device's local time zone. "Now" is the server's clock: the local clock plus the offset
/// measured at login (UpdateTime).
/// </summary>
public static class TimeUtil
{
    static readonly DateTime msEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Server time minus local time, in seconds.
    /// </summary>
    static int msOffset;

    /// <summary>
    /// Sets the server-minus-local offset in seconds.
    /// </summary>
    public static void UpdateTime(int offset)
    {
        msOffset = offset;
    }

    public static int GetNowTimeStamp()
    {
        return GetTimeStamp(DateTime.Now) + msOffset;
    }

    public static DateTime GetNowTime()
    {
        return DateTime.Now.AddSeconds(msOffset);
    }

    /// <summary>
    /// A timestamp as local time.
    /// </summary>
    public static DateTime GetTime(int timeStamp)
    {
        return msEpoch.AddSeconds(timeStamp).ToLocalTime();
    }

    /// <summary>
    /// A time (local unless marked UTC) as a timestamp.
    /// </summary>
    public static int GetTimeStamp(DateTime time)
    {
        return (int)(time.ToUniversalTime() - msEpoch).TotalSeconds;
    }

    /// <summary>
    /// Today (by server time) at the given clock time.
    /// </summary>
    public static DateTime GetTodayTime(int hour, int minute, int second = 0)
    {
        return GetNowTime().Date.AddHours(hour).AddMinutes(minute).AddSeconds(second);
    }

    /// <summary>
    /// Midnight of the first day of the week that holds time, weeks starting on firstDay, moved
    /// by weekOffset weeks. For example Wednesday with Monday and 0 gives the Monday before it.
    /// </summary>
    public static DateTime GetWeekUpOfDateTime(DateTime time, DayOfWeek firstDay, int weekOffset)
    {
        int back = ((int)time.DayOfWeek - (int)firstDay + 7) % 7;
        return time.Date.AddDays(7 * weekOffset - back);
    }

    /// <summary>
    /// Whether two timestamps fall on the same local calendar day.
    /// </summary>
    public static bool IsSameDay(int timeStamp1, int timeStamp2)
    {
        return GetTime(timeStamp1).Date == GetTime(timeStamp2).Date;
    }

    /// <summary>
    /// Time from now to the timestamp; negative once it has passed.
    /// </summary>
    public static TimeSpan GetRemainTime(uint endTimeStamp)
    {
        return TimeSpan.FromSeconds((long)endTimeStamp - GetNowTimeStamp());
    }

    /// <summary>
    /// Time left until the timestamp, e.g. "2天3小时", "5小时12分钟", "8分钟"; "0分钟" once past.
    /// </summary>
    public static string GetRemainTimeString(uint endTimeStamp)
    {
        TimeSpan remain = GetRemainTime(endTimeStamp);
        if (remain.Ticks <= 0)
        {
            return "0分钟";
        }
        if (remain.Days > 0)
        {
            return string.Format("{0}天{1}小时", remain.Days, remain.Hours);
        }
        if (remain.Hours > 0)
        {
            return string.Format("{0}小时{1}分钟", remain.Hours, remain.Minutes);
        }
        return string.Format("{0}分钟", Math.Max(1, remain.Minutes));
    }

    /// <summary>
    /// Time since the timestamp.
    /// </summary>
    public static TimeSpan GetPassTime(int timeStamp)
    {
        return TimeSpan.FromSeconds(GetNowTimeStamp() - (long)timeStamp);
    }

    /// <summary>
    /// How long ago the timestamp was: "刚刚" (just now), "N分钟前", "N小时前", "N天前".
    /// </summary>
    public static string GetRelativeTimeStr(int timeStamp)
    {
        TimeSpan pass = GetPassTime(timeStamp);
        if (pass.TotalMinutes < 1)
        {
            return "刚刚";
        }
        if (pass.TotalHours < 1)
        {
            return string.Format("{0}分钟前", (int)pass.TotalMinutes);
        }
        if (pass.TotalDays < 1)
        {
            return string.Format("{0}小时前", (int)pass.TotalHours);
        }
        return string.Format("{0}天前", (int)pass.TotalDays);
    }

    /// <summary>
    /// When an offline player was last seen, from the logout timestamp, e.g. "3天前".
    /// </summary>
    public static string LastLoginString(int logoutTime)
    {
        return GetRelativeTimeStr(logoutTime);
    }

    /// <summary>
    /// The state line of an offline player, from the logout timestamp, e.g. "离线 3天前".
    /// </summary>
    public static string LastStateString(int logoutTime)
    {
        return "离线 " + LastLoginString(logoutTime);
    }

    /// <summary>
    /// Seconds as minutes and seconds, "mm:ss" (e.g. 75 gives "01:15").
    /// </summary>
    public static string FormatMSTime(int seconds)
    {
        return FormatTime(seconds, 1);
    }

    /// <summary>
    /// Seconds as "mm:ss", or "hh:mm:ss" from one hour on.
    /// </summary>
    public static string FormatTime(int seconds)
    {
        return FormatTime(seconds, seconds >= 3600 ? 2 : 1);
    }

    /// <summary>
    /// Seconds in one of three forms: 0 gives the plain count ("75"), 1 "mm:ss" ("01:15", the
    /// minutes not capped at 59), 2 "hh:mm:ss" ("00:01:15"). Negative seconds count as 0.
    /// </summary>
    public static string FormatTime(int seconds, int type)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        switch (type)
        {
            case 0:
                return seconds.ToString();
            case 1:
                return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
            default:
                return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        }
    }
}
