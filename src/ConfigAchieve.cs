/*
 * Holds achievement reward rows keyed by Id. It offers a lookup by Id that can warn when the row
 * is missing, and a filter by GroupId.
 */
using System.Collections.Generic;
using Logic;

#region AchieveReward.txt
public class ConfigAchieveRewardLine
{
    public int Id;
    public int GroupId;
    public int AchievePoint;
    public string Reward;
}

class ConfigAchieveReward : ConfigTextKey<ConfigAchieveRewardLine, int>
{
    public ConfigAchieveReward()
        : base("Id")
    {
    }

    /// <summary>
    /// Returns the row for id, or null after an optional warning when no row has that Id.
    /// </summary>
    public ConfigAchieveRewardLine GetLine(int id)
    {
        ConfigAchieveRewardLine tmpLine = null;

        if (TryGet(id, out tmpLine))
        {
            return tmpLine;
        }

        if (LogicUtil.IsShowLog)
        {
            LogicUtil.LogWarning("AchieveRewardLine [{0}] not found!", id);
        }

        return tmpLine;
    }

    /// <summary>
    /// Scans all rows in file order and returns a new list of those in the group, which is empty
    /// when none match.
    /// </summary>
    public List<ConfigAchieveRewardLine> GetAchieveRewardByGroupId(int group)
    {
        List<ConfigAchieveRewardLine> list = new List<ConfigAchieveRewardLine>();
        for (int i = 0; i < Count; i++)
        {
            if (All[i].GroupId == group)
            {
                list.Add(All[i]);
            }
        }
        return list;
    }
}
#endregion
