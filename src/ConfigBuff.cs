/*
 * Defines buff and buff-item rows, each keyed by Id. Only the buff-item table has a lookup helper,
 * which warns and returns null when the Id is absent.
 */
using Logic;

#region Buff.txt
class ConfigBuffLine
{
    public int Id;
    public string Name;
    public Actor.BuffAppend Append;
    public Actor.AutoEnabledType AutoEnabled;
    public Actor.AutoCastType AutoCast;
    public Actor.ProgressAutoCastInfo ProgressAutoCast;
    public bool BreakEvent;
    public int AutoCastSkillId;
    public Actor.BuffAdd[] AutoCastOtherBuff;
    /// <summary>
    /// Filled through CfgTime's public Parse(string), which the loader requires for any type that
    /// is neither a string nor an enum.
    /// </summary>
    public CfgTime AutoCastCD;
    public double DisplaySkipCD;
    public bool AutoTrigger;
    public int AutoCastTimes;
    /// <summary>
    /// Has no initializer, so this array stays null when its cell is blank.
    /// </summary>
    public Actor.PropAddDef[] Props;
    public string[] UIEffect;
    public string[] Effect;
    public string BuffDescribe;
    public string BuffIcon;
    public int Priority;
    public string BattleIconBg;
    public string BattleIcon;
    public int Elapsed;
    public int[] OverWriteBuff;
    /// <summary>
    /// The initializer applies when the cell is blank, since the loader leaves skipped fields at
    /// their declared values. A blank probability therefore means 1.
    /// </summary>
    public double AutoCastProbability = 1;
}

class ConfigBuff : ConfigTextKey<ConfigBuffLine, int>
{
    public ConfigBuff()
        : base("Id")
    {
    }
}
#endregion

#region BuffItem.txt
class ConfigBuffItemLine
{
    public int Id;
    public int Type;
    public float Ratio;
    public string AddType;
}

class ConfigBuffItem : ConfigTextKey<ConfigBuffItemLine, int>
{
    public ConfigBuffItem()
        : base("Id")
    {
    }

    public ConfigBuffItemLine GetLine(int id)
    {
        ConfigBuffItemLine tmpLine = null;

        if (!TryGet(id, out tmpLine))
        {
            if (LogicUtil.IsShowLog)
            {
                LogicUtil.LogWarning("BuffItem [{0}] not found!", id);
            }
        }

        return tmpLine;
    }
}
#endregion
