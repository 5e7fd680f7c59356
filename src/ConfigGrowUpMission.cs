/*
 * Holds growth milestone rows keyed by Level rather than by an Id. GetLine returns the row for a
 * level, or null after an optional warning.
 */
using Logic;

#region GrowUpMission.txt
public class ConfigGrowUpMissionLine
{
    public int Level;
    public string[] OpenFunc;
    public int SortID;
    public int NextLevel;
}

class ConfigGrowUpMission : ConfigTextKey<ConfigGrowUpMissionLine, int>
{
    public ConfigGrowUpMission()
        : base("Level")
    {
    }

    public ConfigGrowUpMissionLine GetLine(int level)
    {
        ConfigGrowUpMissionLine tmpLine = null;

        if (TryGet(level, out tmpLine))
        {
            return tmpLine;
        }

        if (LogicUtil.IsShowLog)
        {
            LogicUtil.LogWarning("Mission [{0}] not found!", level);
        }

        return tmpLine;
    }
}
#endregion
