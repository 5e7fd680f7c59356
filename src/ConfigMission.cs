using System;
using System.Collections.Generic;

using Logic;

//本文件由KuaFuTool自动生成 请勿手动修改

// 成就任务表
///=====
///ID;	Name;	Desc;	Type;	GroupId;	TeamId;	Count;	Parallelism;	RewardId;	SpeedupCost;	Icon;	GoSystem;	Visible;	TakeStartTime;	TakeEndTime;	Index;	Cond;	Params;	Timelimit;	EVENT;	ActivityAdd;	HeroId;	ClientParams;	LevelLimit;	ShowInBattle;	UpdateStep;	GameEvent;	IsHide;	Badge;	AchieveDesc;	State
///int;	string;	string;	int;	int;	int;	int;	int;	string;	string[];	string;	string[];	bool;	DateTimeStamp;	DateTimeStamp;	int;	string;	string[];	string[];	int;	int;	int;	string[];	int;	bool;	int;	string;	bool;	string;	string;	int
///任务ID;	任务名称;	描述;	任务类型;	组ID;	队伍ID;	目标次数;	并行次数;	奖励池ID;	速成消耗;	任务图标;	任务跳转;	显示任务;	有效开始时间;	有效结束时间;	顺序index;	触发条件;	参数;	时限任务;	事件类型;	成就点;	英雄ID;	客户端参数;	等级限制;	是否对局中可见;	事件更新阶段;	更新事件类型;	是否隐藏显示;	成就徽章;	成就进度描述;	状态
public class ConfigMissionLine 
{
    public int ID;
    public string Name;
    public string Desc;
    public int Type;
    public int GroupId;
    public int TeamId;
    public int Count;
    public int Parallelism;
    public string RewardId;
    public string[] SpeedupCost;
    public string Icon;
    public string GoSystem;
    public bool Visible;
    public int TakeStartTime;
    public int TakeEndTime;
    public int Index;
    public string Cond;
    public string[] Params;
    public string[] Timelimit;
    public int EVENT;
    public int ActivityAdd;
    public int HeroId;
    public string[] ClientParams;
    public int LevelLimit;
    public bool ShowInBattle;
    public int UpdateStep;
    public string GameEvent;
    public bool IsHide;
    public string Badge;
    public string AchieveDesc;
    public int State;
}

/// <summary>
/// Rows are keyed by ID, so each mission id appears once.
/// </summary>
class ConfigMission : ConfigTextKey<ConfigMissionLine, int>
{
    public ConfigMission() : base("ID") { }

    /// <summary>
    /// Filters run in table order and give an empty list when nothing matches, never null.
    /// </summary>
    public List<ConfigMissionLine> GetListByType(int type)
    {
        List<ConfigMissionLine> list = new List<ConfigMissionLine>();
        for (int i = 0; i < mDataAry.Length; i++)
        {
            if (mDataAry[i].Type == type)
            {
                list.Add(mDataAry[i]);
            }
        }
        return list;
    }

    public List<ConfigMissionLine> GetListByTypeAndGroup(int type, int groupId)
    {
        List<ConfigMissionLine> list = new List<ConfigMissionLine>();
        for (int i = 0; i < mDataAry.Length; i++)
        {
            if (mDataAry[i].Type == type && mDataAry[i].GroupId == groupId)
            {
                list.Add(mDataAry[i]);
            }
        }
        return list;
    }

    /// <summary>
    /// All three fields must match; pass the exact team id, since no value acts as a wildcard.
    /// </summary>
    public List<ConfigMissionLine> GetListByTypeAndGroupAndTeam(int type, int groupId, int teamId)
    {
        List<ConfigMissionLine> list = new List<ConfigMissionLine>();
        for (int i = 0; i < mDataAry.Length; i++)
        {
            if (mDataAry[i].Type == type && mDataAry[i].GroupId == groupId && mDataAry[i].TeamId == teamId)
            {
                list.Add(mDataAry[i]);
            }
        }
        return list;
    }


    /// <summary>
    /// Returns null for an unknown id; the warning is logged only when logging is on.
    /// </summary>
    public ConfigMissionLine GetLine(int id)
    {
        ConfigMissionLine line = null;
        if (TryGet(id, out line))
        {
            return line;
        }
        if (LogicUtil.IsShowLog)
        {
            LogicUtil.LogWarning("Mission [{0}] not found!", id);
        }
        return line;
    }
};
