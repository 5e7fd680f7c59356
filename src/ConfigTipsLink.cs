/*
 * Tip link texts keyed by ID, with a lookup that returns null and may log a warning when the ID is
 * missing.
 */
using Logic;

public class ConfigTipsLinkLine
{
    public int ID;
    public string Content;
}
class ConfigTipsLink : Logic.ConfigTextKey<ConfigTipsLinkLine, int>
{
    public ConfigTipsLink()
        : base("ID")
    {
    }

    public ConfigTipsLinkLine GetLine(int id)
    {
        ConfigTipsLinkLine line = null;
        if (TryGet(id, out line) == false)
        {
            if (LogicUtil.IsShowLog)
                LogicUtil.LogWarning("TipsLink [{0}] not found!", id);
        }
        return line;
    }
}
