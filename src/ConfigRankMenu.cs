using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

/// 排行菜单
///=====
///Id;	Name;	Menu
///int;	string;	string[]
///ID;	分组名称;	子菜单
public class ConfigRankMenuLine
{
    public int Id;
    public string Name;
    public string[] Menu;
}
class ConfigRankMenu : ConfigTextKey<ConfigRankMenuLine, int>
{
    public ConfigRankMenu() : base("Id") { }

    /// <summary>
    /// Returns null when the menu id is missing, with a warning only if logging is on.
    /// </summary>
    public ConfigRankMenuLine GetLine(int id)
    {
        ConfigRankMenuLine line = null;
        if (TryGet(id, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
        {
            LogicUtil.LogWarning("RankMenu [{0}] not found!", id);
        }
        return line;
    }
}
