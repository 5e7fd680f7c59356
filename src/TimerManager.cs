using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One-shot timeouts run on the engine's frames. SetTimeOut returns an id above zero that
/// RemoveTimeOut takes to cancel the call before it fires. Delays follow game time (Time.time,
/// so they speed up and slow down with Time.timeScale) unless ignoreTimeScale is set, which
/// counts real time. Nothing else calls an update for the timers, so they are driven by a
/// hidden object of their own, made on first use.
/// </summary>
public static class TimerManager
{
    class TimeOut
    {
        public int id;
        public float dueTime;
        public bool ignoreTimeScale;
        public Action callBack;
        public Action<object> paramCallBack;
        public object param;
    }

    /// <summary>
    /// Per-frame driver of the timers; it survives scene loads.
    /// </summary>
    class TimerRunner : MonoBehaviour
    {
        void Update()
        {
            TimerManager.Update();
        }
    }

    static readonly List<TimeOut> msTimeOuts = new List<TimeOut>();
    static readonly List<TimeOut> msDueList = new List<TimeOut>();
    static int msNextId = 1;
    static TimerRunner msRunner;

    public static int SetTimeOut(float delay, Action callBack, bool ignoreTimeScale = false)
    {
        return Add(new TimeOut { dueTime = delay, ignoreTimeScale = ignoreTimeScale, callBack = callBack });
    }

    /// <summary>
    /// The callback receives param when it fires.
    /// </summary>
    public static int SetTimeOut(float delay, Action<object> callBack, object param, bool ignoreTimeScale = false)
    {
        return Add(new TimeOut { dueTime = delay, ignoreTimeScale = ignoreTimeScale, paramCallBack = callBack, param = param });
    }

    /// <summary>
    /// An id that has fired, was removed already or is 0 is ignored.
    /// </summary>
    public static void RemoveTimeOut(int id)
    {
        for (int i = 0; i < msTimeOuts.Count; i++)
        {
            if (msTimeOuts[i].id == id)
            {
                msTimeOuts.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Cancels every pending timeout that would call this callback.
    /// </summary>
    public static void RemoveTimeOut(Action callBack)
    {
        if (callBack == null)
        {
            return;
        }
        msTimeOuts.RemoveAll(t => t.callBack == callBack);
    }

    static int Add(TimeOut timeOut)
    {
        EnsureRunner();
        timeOut.id = msNextId++;
        if (msNextId <= 0)
        {
            msNextId = 1;
        }
        timeOut.dueTime += Now(timeOut.ignoreTimeScale);
        msTimeOuts.Add(timeOut);
        return timeOut.id;
    }

    static float Now(bool ignoreTimeScale)
    {
        return ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
    }

    static void EnsureRunner()
    {
        if (msRunner != null)
        {
            return;
        }
        GameObject go = new GameObject("TimerManager");
        go.hideFlags = HideFlags.HideInHierarchy;
        UnityEngine.Object.DontDestroyOnLoad(go);
        msRunner = go.AddComponent<TimerRunner>();
    }

    /// <summary>
    /// Fires, in order of due time, every timeout that is due. A timeout set by a callback fires
    /// on a later frame at the earliest; one removed by a callback does not fire.
    /// </summary>
    static void Update()
    {
        if (msTimeOuts.Count == 0)
        {
            return;
        }

        float gameNow = Time.time;
        float realNow = Time.realtimeSinceStartup;
        msDueList.Clear();
        for (int i = 0; i < msTimeOuts.Count; i++)
        {
            TimeOut t = msTimeOuts[i];
            if (t.dueTime <= (t.ignoreTimeScale ? realNow : gameNow))
            {
                msDueList.Add(t);
            }
        }
        if (msDueList.Count == 0)
        {
            return;
        }
        msDueList.Sort((a, b) => a.dueTime != b.dueTime ? a.dueTime.CompareTo(b.dueTime) : a.id.CompareTo(b.id));

        TimeOut[] due = msDueList.ToArray();
        msDueList.Clear();
        for (int i = 0; i < due.Length; i++)
        {
            // Still pending: not removed by an earlier callback of this frame.
            if (!msTimeOuts.Remove(due[i]))
            {
                continue;
            }
            try
            {
                if (due[i].callBack != null)
                {
                    due[i].callBack();
                }
                else if (due[i].paramCallBack != null)
                {
                    due[i].paramCallBack(due[i].param);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("TimeOut " + due[i].id + " failed: " + e);
            }
        }
    }
}
