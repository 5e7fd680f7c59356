/*
 * Defines three tables: event list entries and on-screen event notifications, both keyed by Id,
 * and event themes, keyed by ThemeId and filterable by ThemeType. The loader splits int array
 * columns such as WeekLimit on ';'.
 */
using System.Collections.Generic;
using Logic;

#region EventList.txt
public class ConfigEventListLine
{
    public int Id;
    public string Name;
    public int VisibleStart;
    public int VisibleEnd;
    public int VisibleType;   //0 时间范围内可见；1 等级可见；2 账号、设备可见
    public int[] VisibleWeekLimit;

    public int TimeStart;
    public int TimeEnd;
    public int[] WeekLimit;
    public string TimeLimit;
    public string EventType;
    public string EventParam;
    public string Target;       //主语：玩家、地图（动态事件）
    public string TargetParam;  //主语参数：玩家、地图

    public string RewardId;
    public string RewardWay;  //领取方式
    public int RewardTimes;

    public string ConditionDec;
    public string ProgressDec;

    public int ThemeId;   //路参，对应Theme

    public string GotoType;      //跳转类型：database 数据库；lua lua代码；app 应用；default 默认都可处理
    public string GotoPanel;   //跳转界面名称
    public string GotoURL;       //跳转URL
    public int GotoLevel;       //跳转目标等级
    public bool HidePanel;       //跳转后是否关闭活动界面
    public int[] GotoPos;
    public int[] ServerLimit;
}

class ConfigEventList : ConfigTextKey<ConfigEventListLine, int>
{
    public ConfigEventList()
        : base("Id")
    {
    }
}
#endregion

#region EventNotify.txt
class ConfigEventNotifyLine
{
    public int Id;
    public string SpriteName;
    public string AudioName;
    public double Time;

    /// <summary>
    /// Time in tenths, truncated toward zero: a Time of 0.35 gives 3.
    /// </summary>
    public int Frame
    {
        get { return (int)(Time * 10); }
    }

    public double OffsetY;

    public double MinDistance;
    public double MaxDistance;
}

class ConfigEventNotify : ConfigTextKey<ConfigEventNotifyLine, int>
{
    public ConfigEventNotify()
        : base("Id")
    {
    }
}
#endregion

#region EventTheme.txt
public class ConfigEventThemeLine
{
    public int ThemeId;
    public string Name;
    public string ThemeType;  //Event 活动  Exchange 兑换
    public string Status;   //Start  Close
    public string PageType;
    public string AdvertPic;
    /// <summary>
    /// The cell is split on ';' into ints. A blank cell leaves the array null rather than empty.
    /// </summary>
    public int[] EventList;
    public int[] ExchangeList;
    public string TimeDec;
    public string Content;
    public bool ShowBubble;
    public int[] SkipPid;
    public int[] SkipChannel;
}

class ConfigEventTheme : ConfigTextKey<ConfigEventThemeLine, int>
{
    /// <summary>
    /// ThemeId, not Id, is the dictionary key for this table.
    /// </summary>
    public ConfigEventTheme()
        : base("ThemeId")
    {
    }

    /// <summary>
    /// Compares ThemeType using case-sensitive, ordinal string equality and returns the matches in
    /// file order in a new list. A row whose ThemeType cell was blank holds null and matches only a
    /// null argument.
    /// </summary>
    public List<ConfigEventThemeLine> GetLineByThemeType(string _themeType)
    {
        List<ConfigEventThemeLine> lineList = new List<ConfigEventThemeLine>();
        for (int i = 0; i < All.Length; i++)
        {
            if (All[i].ThemeType == _themeType)
            {
                lineList.Add(All[i]);
            }
        }
        return lineList;
    }
}
#endregion
