/*
 * QTE rows keyed by Type, with frame properties derived from the time fields.
 */
using System;

using Logic;

/*
 *
 *
Type;TriggerTime;DelayTime;OperationTime;FailedCastSkill;SuccessCastSkill;PerfectCastSkill;Probability;QTEType;Param;	
string;double;double;double;int;int;int;double[];int;double
类型;出现时间;延迟时间;判定时间;失败技能;成功技能;完美技能;触发几率;QTE类型;参数
 */
class ConfigQuickTimeEvent : ConfigTextKey<ConfigQuickTimeEventLine, string>
{
    public ConfigQuickTimeEvent() : base("Type") { }
}

class ConfigQuickTimeEventLine
{
    public string Type;
    public double TriggerTime;
    public double[] Probability;
    public double DelayTime;
    public double OperateTime;
    public int FailedCastSkill;
    public int SuccessCastSkill;
    public int PerfectCastSkill;
    public int QTEType;
    public double Param1;
    public double Param2;

    /// <summary>
    /// Each frame value is the time times 10, truncated toward zero by the int cast: TriggerTime
    /// 1.25 gives 12.5, stored as 12; -0.35 gives -3.
    /// </summary>
    public int TriggerFrame { get { return (int)(TriggerTime * 10); } }
    public int DelayFrame { get { return (int)(DelayTime * 10); } }
    public int OperateFrame { get { return (int)(OperateTime * 10); } }
};
