using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

/// 周期
///=====
///Season;	SeasonName;	LevelLimit;	StartTime;	EndTime;	WorkdayLimitTime;	RestDayLimitTime;	SeasonReward;	Reward
///int;	string;	int;	DateTimeStamp;	DateTimeStamp;	string[];	string[];	ItemInfo;	string;RewardKiller;RewardSurvivor;ImgTitle
///周期ID;	周期名称;	等级限制;	周期开始时间;	周期结束时间;	工作日参加时间;	休假日参加时间;	周期奖励;	奖励组;杀手排位奖励;求生者排位奖励;周期标题
public class ConfigRankSeasonLine
{
    public int Season;
    public string SeasonName;
    public int LevelLimit;
    public int StartTime;
    public int EndTime;
    public string[] WorkdayLimitTime;
    public string[] RestDayLimitTime;
    public ItemInfo SeasonReward;
    public string Reward;
    public string[] RewardKiller;
    public string[] RewardSurvivor;
    public string ImgTitle;
    /// <summary>
    /// Not named in the column header, so table loading does not fill it.
    /// </summary>
    public int[] TimeLimitStamp;
}
/// <summary>
/// Rows are keyed by Season number, so each season appears once.
/// </summary>
class ConfigRankSeason : ConfigTextKey<ConfigRankSeasonLine, int>
{
    public ConfigRankSeason() : base("Season") { }

    /// <summary>
    /// Returns null for an unknown season; the warning only appears when logging is on.
    /// </summary>
    public ConfigRankSeasonLine GetLine(int id)
    {
        ConfigRankSeasonLine line = null;
        if (TryGet(id, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
        {
            LogicUtil.LogWarning("RankSeason [{0}] not found!", id);
        }
        return line;
    }
}
