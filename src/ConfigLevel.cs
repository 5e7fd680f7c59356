/*
 * Holds per-hero level rows for killers and survivors. Both tables are keyed by Id but looked up
 * by hero and level through a linear scan.
 */
using Logic;

#region LevelKiller.txt
class ConfigLevelKillerLine
{
    public int Id;
    public int KillerID;
    public int Level;
    public int NeedExp;
    public int[] UnlockSkill;
}

class ConfigLevelKiller : ConfigTextKey<ConfigLevelKillerLine, int>
{
    public ConfigLevelKiller()
            : base("Id")
    {
    }
    /// <summary>
    /// Returns the first row in file order whose KillerID and Level both match, or null; the Id
    /// dictionary is not used.
    /// </summary>
    public ConfigLevelKillerLine GetLine(int heroId, int level)
    {
        for (int i = 0; i < mDataAry.Length; i++)
        {
            if (mDataAry[i].KillerID == heroId &&
                mDataAry[i].Level == level)
            {
                return mDataAry[i];
            }
        }
        return null;
    }
}
#endregion
#region LevelSurvivor.txt
class ConfigLevelSurvivorLine
{
    public int Id;
    public int SurvivorID;
    public int Level;
    public int NeedExp;
    public int[] UnlockSkill;
}

class ConfigLevelSurvivor : ConfigTextKey<ConfigLevelSurvivorLine, int>
{
    public ConfigLevelSurvivor()
            : base("Id")
    {
    }
    /// <summary>
    /// Same scan on SurvivorID and Level, returning null when no row matches.
    /// </summary>
    public ConfigLevelSurvivorLine GetLine(int heroId, int level)
    {
        for (int i = 0; i < mDataAry.Length; i++)
        {
            if (mDataAry[i].SurvivorID == heroId &&
                mDataAry[i].Level == level)
            {
                return mDataAry[i];
            }
        }
        return null;
    }
}
#endregion
