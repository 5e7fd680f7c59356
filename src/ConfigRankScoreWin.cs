/*
 * Win score descriptions keyed by ID; GetLine returns the row or, on a miss, logs when
 * LogicUtil.IsShowLog is on and returns what TryGet left.
 */
using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

/// 分数获胜
///=====
///ID;	Desc
///int;	string
///ID;	加分项描述
public class ConfigRankScoreWinLine
{
    public int ID;
    public string Desc;
}
class ConfigRankScoreWin : ConfigTextKey<ConfigRankScoreWinLine, int>
{
    public ConfigRankScoreWin() : base("ID") { }

    public ConfigRankScoreWinLine GetLine(int id)
    {
        ConfigRankScoreWinLine line = null;
        if (TryGet(id, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
        {
            LogicUtil.LogWarning("RankScore [{0}] not found!", id);
        }
        return line;
    }
}
