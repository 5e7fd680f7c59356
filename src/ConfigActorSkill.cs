/*
 * Holds actor skill rows keyed by Id, where NextId links each skill to its next level. It also
 * finds the level reached at the end of that chain.
 */
using Logic;

#region ActorSkill.txt

public class ConfigActorSkillLine
{
    public int Id;
    public int NextId;
    public string SkillName;
    public string SkillDesc;
    public int SkillPoint;
    public int Coin;
    public int SkillType;
    public int LevelLimit;
    public int SkillLevel;
    public string SkillIcon;
}
class ConfigActorSkill : ConfigTextKey<ConfigActorSkillLine, int>
{
    public ConfigActorSkill()
            : base("Id")
    {
    }
    public ConfigActorSkillLine GetLine(int id)
    {
        ConfigActorSkillLine tmpLine = null;

        if (!TryGet(id, out tmpLine))
        {
            if (LogicUtil.IsShowLog)
            {
                LogicUtil.LogWarning("ActorSkill [{0}] not found!", id);
            }
        }

        return tmpLine;
    }

    /// <summary>
    /// Follows NextId recursively until it reaches a row whose NextId is 0, then returns that row's
    /// SkillLevel. For example, 101 links to 102, whose NextId is 0, so the result is row 102's
    /// SkillLevel.
    /// </summary>
    public int GetMaxSkillLevel(int _skillId)
    {
        ConfigActorSkillLine line = GetLine(_skillId);
        if (line.NextId == 0)
        {
            return line.SkillLevel;
        }
        
        return GetMaxSkillLevel(line.NextId);
    }

}
#endregion
