/*
 * Static switches gate Unity console logging: nothing is printed unless IsShowLog is set, and the
 * Log, Warning and Error calls share one per-frame cap. Each kind keeps its own counter. Calls
 * beyond the cap are dropped but still counted. ClearLogCountPerFrame then reports the overflow
 * and zeroes the counters, so it must be called once per frame for the cap to work per frame. A
 * separate IsShowFunCostTime switch enables name-keyed wall-clock timing, whose results are
 * printed through Log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Logger
{
    /// <summary>
    /// Only Init reads or sets this flag.
    /// </summary>
    private static bool m_inited = false;
    public static bool IsSaveLog = false;
    public static bool IsShowLog = false;
    public static bool IsShowFunCostTime = false;

    public static void Init()
    {
        if (m_inited)
        {
            return;
        }

        m_inited = true;
    }

    private static int MAX_LOG_COUNT_PER_FRAME = 20;
    /// <summary>
    /// Slot 0 counts Log calls, slot 1 Warning calls and slot 2 Error calls, each against
    /// MAX_LOG_COUNT_PER_FRAME.
    /// </summary>
    private static int[] mLogCountPerFrames = new int[3];

    public static void Log(string strMsg, params object[] args)
    {
        if (false == IsShowLog)
        {
            return;
        }

        // The counter is incremented before the cap check, so it keeps rising past the cap.
        // Example: 25 calls in a frame print calls 1 to 20, drop calls 21 to 25, and leave the
        // count at 25 for the overflow report.
        mLogCountPerFrames[0]++;
        if (mLogCountPerFrames[0] > MAX_LOG_COUNT_PER_FRAME)
        {
            return;
        }

        // Formatting runs only when arguments are passed, so a message with literal braces and no
        // arguments is printed as is.
        if (args.Length > 0)
        {
            strMsg = string.Format(strMsg, args);
        }

        UnityEngine.Debug.Log(strMsg);
    }

    public static void Log(string strMsg, UnityEngine.Object context = null, params object[] args)
    {
        if (false == IsShowLog)
        {
            return;
        }

        mLogCountPerFrames[0]++;
        if (mLogCountPerFrames[0] > MAX_LOG_COUNT_PER_FRAME)
        {
            return;
        }

        if (args.Length > 0)
        {
            strMsg = string.Format(strMsg, args);
        }

        if (context != null)
        {
            UnityEngine.Debug.Log(strMsg, context);
        }
        else
        {
            UnityEngine.Debug.Log(strMsg);
        }
    }

    public static void Warning(string strMsg, UnityEngine.Object context = null)
    {
        if (false == IsShowLog)
        {
            return;
        }

        // Warning has no format arguments; the message is printed exactly as given.
        mLogCountPerFrames[1]++;
        if (mLogCountPerFrames[1] > MAX_LOG_COUNT_PER_FRAME)
        {
            return;
        }

        if (context != null)
        {
            UnityEngine.Debug.LogWarning(strMsg, context);
        }
        else
        {
            UnityEngine.Debug.LogWarning(strMsg);
        }
    }

    public static void Error(string strMsg, params object[] args)
    {
        if (false == IsShowLog)
        {
            // With display off, errors are still handed to the Udb callback, unformatted and
            // without counting, provided both Driver.singleton and Udb exist.
            if (Driver.singleton != null && Driver.singleton.Udb != null)
            {
                Driver.singleton.Udb.LogCallBack(strMsg, "", LogType.Error); 
            }
            return;
        }

        mLogCountPerFrames[2]++;
        if (mLogCountPerFrames[2] > MAX_LOG_COUNT_PER_FRAME)
        {
            return;
        }

        if (args.Length > 0)
        {
            strMsg = string.Format(strMsg, args);
        }

        UnityEngine.Debug.LogError(strMsg);
    }

    /// <summary>
    /// This is the only place the counters are reset. If it is never called, each kind is silenced
    /// for good after 20 messages.
    /// </summary>
    public static void ClearLogCountPerFrame()
    {
        if (false == IsShowLog)
        {
            return;
        }

        if (mLogCountPerFrames[0] > MAX_LOG_COUNT_PER_FRAME)
        {
            UnityEngine.Debug.LogWarningFormat("<color=yellow>【警告】一帧内Log输出{0}次，已忽略部分日志</color>", mLogCountPerFrames[0]);
        }
        if (mLogCountPerFrames[1] > MAX_LOG_COUNT_PER_FRAME)
        {
            UnityEngine.Debug.LogWarningFormat("<color=yellow>【警告】一帧内Warning输出{0}次，已忽略部分日志</color>", mLogCountPerFrames[1]);
        }
        if (mLogCountPerFrames[2] > MAX_LOG_COUNT_PER_FRAME)
        {
            UnityEngine.Debug.LogErrorFormat("<color=yellow>【错误】一帧内Error输出{0}次，已忽略部分日志</color>", mLogCountPerFrames[2]);
        }
   
        mLogCountPerFrames[0] = 0;
        mLogCountPerFrames[1] = 0;
        mLogCountPerFrames[2] = 0;
    }

    /// <summary>
    /// Assert is not counted against the cap.
    /// </summary>
    public static void Assert(bool condition, string message)
    {
        if (false == IsShowLog)
        {
            return;
        }

        if (false == condition)
        {
            UnityEngine.Debug.LogError("【Assert】" + message);
        }
    }

    /// <summary>
    /// 系统时间
    /// </summary>
    static Dictionary<string, DateTime> ms_dicTime = new Dictionary<string, DateTime>();

    /// <summary>
    /// 函数计时 记录时间
    /// </summary>
    public static void RecordTime(string name)
    {
        if (!IsShowFunCostTime) return;
        // A repeated name overwrites the earlier start time, so nested timings under one name
        // share a single start.
        if (!ms_dicTime.ContainsKey(name))
        {
            ms_dicTime.Add(name, DateTime.Now);
        }
        else
        {
            ms_dicTime[name] = DateTime.Now;
        }
    }

    /// <summary>
    /// 函数计时 输出时间
    /// </summary>
    public static void PrintTime(string name, string msg = "")
    {
        if (!IsShowFunCostTime) return;
        DateTime temp;
        ms_dicTime.TryGetValue(name, out temp);
        // The result goes through Log, so it also needs IsShowLog and counts toward the Log cap.
        Log("【" + name + "】 花费时间(s):" + (DateTime.Now - temp).TotalSeconds + " " + msg);
    }


    /// <summary>
    /// 测试一个函数花费的时间
    /// </summary>
    public static void LogCostTime(Action fun)
    {
        // A null action is ignored. A non-null one always runs, and is timed only when
        // IsShowFunCostTime is on, keyed by its method name.
        if (fun != null)
        {
            if (IsShowFunCostTime)
            {
                RecordTime(fun.Method.Name);
            }

            fun();

            if (IsShowFunCostTime)
            {
                PrintTime(fun.Method.Name);
            }
        }
    }
}
