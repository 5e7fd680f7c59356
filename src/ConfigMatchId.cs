using Logic;

// 本文件由KuaFuTool自动生成，请勿手动修改

/// 文本 匹配类型表
///=====
///MatchType;	Name;	UsedMapList;	UsedGameRule
///string;	string;	string;	string
///匹配类型;	显示名称;	可用地图;	可用游戏规则
public class ConfigMatchIdLine
{
    public string MatchType;
    public string Name;
    public string UsedMapList;
    public string UsedGameRule;
}

/// <summary>
/// Rows are keyed by MatchType, so each match type appears once.
/// </summary>
class ConfigMatchId : ConfigTextKey<ConfigMatchIdLine, string>
{
    public ConfigMatchId() : base("MatchType") { }
}
