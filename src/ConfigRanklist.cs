/*
 * Ranklist rows keyed by the Name column, with a lookup that logs misses.
 */
using Logic;

class ConfigRanklist : Logic.ConfigTextKey<ConfigRanklistLine, string>
{
    public ConfigRanklist()
        : base("Name")
    {
    }

    /// <summary>
    /// Returns null on a miss; the warning is only written when IsShowLog is set.
    /// </summary>
    public ConfigRanklistLine GetLine(string name)
    {
        ConfigRanklistLine line = null;
        if (TryGet(name, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
            LogicUtil.LogWarning("Ranklist [{0}] not found!", name);
        return line;
    }
}
