/*
 * Role level rows keyed by Level, holding the experience needed and the badge art names for that
 * level; GetLine fetches one row.
 */
using Logic;

class ConfigRoleLevelLine
{
    public int Level;
    public int NeedExp;
    public string BigBase;
    public string Ribbon;
    public string BadgeBase;
    public string Symbol;
    public string BadgeName;
}
class ConfigRoleLevel : Logic.ConfigTextKey<ConfigRoleLevelLine, int>
{
    public ConfigRoleLevel()
        : base("Level")
    {
    }

    /// <summary>
    /// A missing level yields null and, if IsShowLog is set, a warning.
    /// </summary>
    public ConfigRoleLevelLine GetLine(int level)
    {
        ConfigRoleLevelLine line = null;
        if (TryGet(level, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
            LogicUtil.LogWarning("RoleLevel [{0}] not found!", level);
        return line;
    }
}
