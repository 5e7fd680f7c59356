/*
 * Skill cast settings keyed by Id, with times in seconds and derived frame counts at ten frames
 * per second. The table overrides row reading so that an InputType cell written as '#' plus a key
 * name becomes the text HotKey for the base parser, and the key name is turned into KeyCode
 * through LogicUtil.mGetKeyCode.
 */
using System;
using Logic;

class ConfigSkillCastLine
{
    public int Id;
    public string Action;               // 预施法performce动作
    public int BreakEvents;             // 打断条件
    public int Priority;                // 响度，越高优先级越低
    public double BeforeTime;           // 预施法时间
    /// <summary>
    /// Truncates toward zero, so a BeforeTime of 0.35 becomes 3 frames; Frame, AfterFrame and
    /// CDFrame follow the same tenfold rule.
    /// </summary>
    public int BeforeFrame { get { return (int)(BeforeTime * 10.0); } }
    public string BeforeAnim = "";           // 预施法performce特效
    public double Time;                 // 施法时间
    public int Frame { get { return (int)(Time * 10.0); } }
    public double AfterTime;            // 后施法时间
    public int AfterFrame { get { return (int)(AfterTime * 10.0); } }
    public string ParamStr = "";             // 施法相关配置
    public int ShareId;                 // 共享范围
    public double CD;                   // cd
    public int CDFrame { get { return (int)(CD * 10.0); } }
    public Logic.Actor.SkillEnergy Energy;           // 技能消耗
    public int Count;                   // 可点击次数
    public string ActionName = "";           // 动作模板名
    public string ProgressName = "";         // 进度条资源
    public bool NeedHold;               // 技能长按
    public double Param1;               // 技能参数1
    public double Param2;               // 技能参数2   
    public bool Parallel;               // 技能是否可以并行

    public InputType InputType;         // 输入类型
    public int KeyCode;                 // 热键
    public string IconSurvivor;         // 图标(求生)
    public string IconKiller;           // 图标(杀人)
    public string ModelInHand;          // 手持model
    public string DisableTip;           // 禁用提示

    public Logic.Actor.BuffAdd[] BuffAdd;          // 释放后获得的BUFF
    public Logic.Actor.BuffAdd[] BornBuff;         // 出生后获得的BUFF
    public int BornHalo;                // 出生后获得的光环
    public Logic.Actor.BuffAdd[] ActionBuff;        // 主动动作成功获得的BUFF

    public int BoostType;               // 冲刺模式

    public override string ToString()
    {
        return string.Format("[{0}]{1} <{2}>", Id, ActionName, InputType);
    }
}
class ConfigSkillCast : Logic.ConfigTextKey<ConfigSkillCastLine, int>
{
    public ConfigSkillCast()
        : base("Id")
    {
    }

    /// <summary>
    /// Rewrites the InputType cell in place inside the datas array before the base parser runs.
    /// </summary>
    protected override ConfigSkillCastLine ReadRow(int rowNum, _FieldInfo[] fields, string[] datas)
    {
        int keyCode = 0;
        // Only columns present in both the header and the row are examined, so a short row is
        // never indexed past its end.
        int used = Math.Min(fields.Length, datas.Length);
        for (int i = 0; i < used; ++i)
        {
            _FieldInfo fieldInfo = fields[i];
            if (fieldInfo == null)
                continue;
            if (fieldInfo.name != "InputType")
                continue;
            string data = datas[i];
            // A plain InputType value ends the scan and leaves KeyCode at 0.
            if (!data.StartsWith("#"))
                break;
            // For "#F" the cell becomes "HotKey" and the key code is looked up for "F".
            datas[i] = "HotKey";
            keyCode = LogicUtil.mGetKeyCode(data.Substring(1));
        }
        ConfigSkillCastLine _line = base.ReadRow(rowNum, fields, datas);
        // Set after base parsing, so the code found above, or 0, replaces any KeyCode value the
        // base parser filled in.
        _line.KeyCode = keyCode;
        return _line;
    }
}
