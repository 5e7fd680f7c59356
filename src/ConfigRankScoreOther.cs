/*
 * Extra score descriptions keyed by the string Key rather than a number, with a lookup that can
 * warn on a miss.
 */
using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

/// 分数其它项
///=====
///Key;	Desc
///string;	string
///Key;	描述	
public class ConfigRankScoreOtherLine
{
    public string Key;
    public string Desc;
}
class ConfigRankScoreOther : ConfigTextKey<ConfigRankScoreOtherLine, string>
{
    public ConfigRankScoreOther() : base("Key") { }

    public ConfigRankScoreOtherLine GetLine(string key)
    {
        ConfigRankScoreOtherLine line = null;
        if (TryGet(key, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
        {
            // Logged under the shared 'RankScore' label together with the missing key.
            LogicUtil.LogWarning("RankScore [{0}] not found!", key);
        }
        return line;
    }
}
