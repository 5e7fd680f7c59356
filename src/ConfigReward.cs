/*
 * Reward rows keyed by Id, each carrying a list of items; ItemInfo turns one id#count token into
 * an item entry.
 */
using Logic;

class ConfigRewardLine
{
    public string Id;
    public string RewardName;
    public ItemInfo[] ItemList;
}
class ConfigReward : Logic.ConfigTextKey<ConfigRewardLine, string>
{
    public ConfigReward()
        : base("Id")
    {
    }

    /// <summary>
    /// Returns null when the id is absent, with a warning only if logging is on.
    /// </summary>
    public ConfigRewardLine GetLine(string id)
    {
        ConfigRewardLine line = null;
        if (TryGet(id, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
            LogicUtil.LogWarning("RewardLine [{0}] not found!", id);
        return line;
    }
}
public class ItemInfo
{
    public int ID;
    public int cnt;
    public float day = 0;                //天数，用于VIP时长
    /// <summary>
    /// Splits on '#': "1001#5" gives ID 1001 and cnt 5, and day stays 0; text after a second '#' is
    /// ignored.
    /// </summary>
    public static ItemInfo Parse(string str)
    {
        string[] tabs = str.Split('#');
        return new ItemInfo() { ID = int.Parse(tabs[0]), cnt = int.Parse(tabs[1]), };
    }
}
