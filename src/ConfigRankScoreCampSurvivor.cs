/*
 * Survivor-camp score descriptions keyed by ID, looked up with an optional warning on a miss.
 */
using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

/// 分数阵营幸存者
///=====
///ID;	Desc
///int;	string
///ID;	加分项描述	
public class ConfigRankScoreCampSurvivorLine
{
    public int ID;
    public string Desc;
}
class ConfigRankScoreCampSurvivor : ConfigTextKey<ConfigRankScoreCampSurvivorLine, int>
{
    public ConfigRankScoreCampSurvivor() : base("ID") { }

    public ConfigRankScoreCampSurvivorLine GetLine(int id)
    {
        ConfigRankScoreCampSurvivorLine line = null;
        if (TryGet(id, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
        {
            // Same 'RankScore' label as the other score tables, so the log does not name this one.
            LogicUtil.LogWarning("RankScore [{0}] not found!", id);
        }
        return line;
    }
}
