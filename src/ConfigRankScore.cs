/*
 * Score-item descriptions keyed by ID, with a lookup that warns on a miss when LogicUtil.IsShowLog
 * is on and returns the value TryGet left in line.
 */
using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

 /// 分数
 ///=====
 ///ID;	Desc
 ///int;	string
 ///ID;	加分项描述	
public class ConfigRankScoreLine
{
    public int ID;
    public string Desc;
}
class ConfigRankScore : ConfigTextKey<ConfigRankScoreLine, int>
{
    public ConfigRankScore() : base("ID") { }

    public ConfigRankScoreLine GetLine(int id)
    {
        ConfigRankScoreLine line = null;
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
