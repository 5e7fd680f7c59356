using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

/// 排行星级
///=====
///ID;	GroupId;	GroupLevel;	Score;	RankName;	KillerRankIcon;	SurvivorRankIcon;	ResetLevel;	Reward;	UpgradeCond;	Protect;	BadgeIcon;	SmallRankIcon;SurvivorUpgradeDesc;KillerUpgradeDesc
///int;	int;	int;	int;	string;	string;	string;	int;	string;	int[];	int;	string;	string;string;string
///ID;	分段ID;	分段等级;	分数;	星级名;	杀手星级图标;	求生者星级图标;	重置等级;	奖励;	升星奖励;	分数保护;	勋章图片;	小头像图片;求生者升星条件描述;杀手升星条件描述
public class ConfigRankLevelLine
{
    public int ID;
    public int GroupId;
    public int GroupLevel;
    public int Score;
    public string RankName;
    public string KillerRankIcon;
    public string SurvivorRankIcon;
    public int ResetLevel;
    public string Reward;
    public int UpNeedScore;
    public int[] UpgradeCond;
    private int Protect;
    public string BadgeIcon;
    public string SmallRankIcon;
    public string SurvivorUpgradeDesc;//求生者升星条件描述
    public string KillerUpgradeDesc;//杀手升星条件描述
}
/// <summary>
/// The upgrade gap is derived from the Score of the next row, so rows must be sorted by ascending
/// Score.
/// </summary>
class ConfigRankLevel : ConfigTextKey<ConfigRankLevelLine, int>
{
    public ConfigRankLevel() : base("ID") { }

    public ConfigRankLevelLine GetLine(int id)
    {
        ConfigRankLevelLine line = null;
        if (TryGet(id, out line))
        {
            if (line != null && line.UpNeedScore == 0)
            {
                UpdateRankLevelData();
            }
            return line;
        }
        if (LogicUtil.IsShowLog)
        {
            LogicUtil.LogWarning("RankLevelLine [{0}] not found!", id);
        }

        if (line != null && line.UpNeedScore == 0)
        {
            UpdateRankLevelData();
        }
        return line;
    }

    /// <summary>
    /// Returns the last row whose Score is at or below score, or null when score is below every
    /// row. This relies on rows in ascending Score order.
    /// </summary>
    public ConfigRankLevelLine GetLineByScore(int score)
    {
        ConfigRankLevelLine line = null;
        for (int i = 0; i < All.Length; i++)
        {
            if (score >= All[i].Score)
            {
                line = All[i];
            }
        }

        // UpNeedScore is filled lazily the first time a row shows zero; the top row stays zero and
        // so reruns the fill on each lookup.
        if (line != null && line.UpNeedScore == 0)
        {
            UpdateRankLevelData();
        }
        return line;
    }

    public void UpdateRankLevelData()
    {
        for (int i = 0; i < Count; ++i)
        {
            if (i + 1 < Count)
            {
                // For example, scores 100 and 250 give UpNeedScore 150 for the first row.
                All[i].UpNeedScore = All[i + 1].Score - All[i].Score;
            }
            else
            {
                All[i].UpNeedScore = 0;
            }
        }
    }
}
