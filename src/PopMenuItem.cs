/*
 * Describes one popup-menu entry: a display Label, a Name and two callback shapes. Static strings
 * give the action names.
 */
using System;
using UnityEngine;

public struct PopMenuItem
{
    public string Label;
    public string Name;
    /// <summary>
    /// Func1 takes one long and Func2 a long plus a string; this struct never invokes either.
    /// </summary>
    public Action<long> Func1;
    public Action<long, string> Func2;
    /// <summary>
    /// These are static, not const, so they are read at run time. Their values mix casing styles,
    /// e.g. "addFriend" and "AddTeam", and C# string equality is case-sensitive.
    /// </summary>
    public static string CheckInfo = "checkinfo";           //基础资料
    public static string Unfocus = "unfocus";               //取消关注
    public static string AddBlack = "addBlack";             //添加黑名单
    public static string Subscription = "subscription";       //关注
    public static string Remark = "remark";                 //备注
    public static string Report = "report";                 //举报
    public static string AddFriend = "addFriend";           //加好友
    public static string LookCareer = "lookCareer";         //查看战绩
    public static string AddTeam = "AddTeam";               //申请入队
    public static string SetLeader = "SetLeader";           //设置队长
    public static string KickOut = "KickOut";               //踢出队伍
    public static string QuitTeam = "QuitTeam";             //离开队伍
    public static string Reported = "Reported";             //被举报
    public static string AddEasyRobot = "AddEasyRobot";     //添加简单机器人
    public static string AddNormalRobot = "AddNormalRobot"; //添加普通机器人
    public static string AddHardRobot = "AddHardRobot";     //添加困难机器人
    public static string FillWithRobot = "FillWithRobot";   //添加机器人
    public static string SetRoomLeader = "SetRoomLeader";   //设置房主
    public static string KickRoomOut = "KickRoomOut";      // 踢出房间
}
