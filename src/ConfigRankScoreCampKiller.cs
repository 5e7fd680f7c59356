/*
 * Killer-camp score descriptions keyed by ID; GetLine warns on a miss when LogicUtil.IsShowLog is
 * on.
 */
using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

/// 分数阵营杀手
///=====
///ID;	Desc
///int;	string
///ID;	加分项描述
public class ConfigRankScoreCampKillerLine
{
    public int ID;
    public string Desc;
}
class ConfigRankScoreCampKiller : ConfigTextKey<ConfigRankScoreCampKillerLine, int>
{
    public ConfigRankScoreCampKiller() : base("ID") { }

    public ConfigRankScoreCampKillerLine GetLine(int id)
    {
        ConfigRankScoreCampKillerLine line = null;
        if (TryGet(id, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
        {
            // The message reuses the 'RankScore' label, so a log line alone does not say which
            // score table missed.
            LogicUtil.LogWarning("RankScore [{0}] not found!", id);
        }
        return line;
    }
}
