/*
 * Holiday table keyed by the Day value itself, so looking up a day finds a row only when that day
 * is listed; a miss may log a warning.
 */
using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

/// 节假日
///=====
///Day
///uint
///节假日	
public class ConfigRankVacationLine
{
    public int Day;
}
class ConfigRankVacation : ConfigTextKey<ConfigRankVacationLine, int>
{
    public ConfigRankVacation() : base("Day") { }

    public ConfigRankVacationLine GetLine(int id)
    {
        ConfigRankVacationLine line = null;
        if (TryGet(id, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
        {
            LogicUtil.LogWarning("RankVacation [{0}] not found!", id);
        }
        return line;
    }
}
