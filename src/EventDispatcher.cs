/*
 * Keeps, per event-type string, an ordered list of callbacks and calls them on Dispatch. The typed
 * AddEventListener and RemoveEventListener overloads only pass through to RegisterEventListener
 * and DeleteEventListener, which store each callback as a plain Delegate, so one type can hold
 * callbacks of different arities. Each Dispatch overload calls only those stored delegates whose
 * exact delegate type matches its own argument list, in registration order. It logs each
 * listener's exception so the rest still run. The map is created on first registration and can be
 * dropped again by RemoveEventListeners.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 事件列表
/// </summary>
public class EventDispatcher
{
    /// <summary>
    /// Null until the first registration and again after RemoveEventListeners() with no type, so
    /// every reader checks it first. A key can stay mapped to an empty list once all its listeners
    /// are deleted.
    /// </summary>
    private Dictionary<string, List<Delegate>> mEventListeners;

    /// <summary>
    /// Parameterless Dispatch reaches only delegates stored as EventCallback, as this overload
    /// stores them.
    /// </summary>
    public void AddEventListener(string type, EventCallback listener)
    {
        RegisterEventListener(type, listener);
    }

    public void AddEventListener<T1>(string type, EventCallback<T1> listener)
    {
        RegisterEventListener(type, listener);
    }

    public void AddEventListener<T1, T2>(string type, EventCallback<T1, T2> listener)
    {
        RegisterEventListener(type, listener);
    }

    public void AddEventListener<T1, T2, T3>(string type, EventCallback<T1, T2, T3> listener)
    {
        RegisterEventListener(type, listener);
    }

    public void AddEventListener<T1, T2, T3, T4>(string type, EventCallback<T1, T2, T3, T4> listener)
    {
        RegisterEventListener(type, listener);
    }

    public void AddEventListener<T1, T2, T3, T4, T5>(string type, EventCallback<T1, T2, T3, T4, T5> listener)
    {
        RegisterEventListener(type, listener);
    }

    public void AddEventListener<T1, T2, T3, T4, T5, T6>(string type, EventCallback<T1, T2, T3, T4, T5, T6> listener)
    {
        RegisterEventListener(type, listener);
    }

    /// <summary>
    /// Appends the listener unless an equal delegate is already in the type's list. Delegate
    /// equality compares target and method, so adding the same method of the same object twice
    /// leaves one entry.
    /// </summary>
    public void RegisterEventListener(string type, Delegate listener)
    {
        if (mEventListeners == null)
        {
            mEventListeners = new Dictionary<string, List<Delegate>>();
        }
        if(!mEventListeners.ContainsKey(type))
        {
            // A new type gets a fresh list holding just this listener, so no duplicate check is
            // needed.
            mEventListeners[type] = new List<Delegate>();
            mEventListeners[type].Add(listener);
        } 
        else
        {
            // Existing lists are appended to in place. A Dispatch already running on this list has
            // captured its count, so a listener added from inside a callback is first called on
            // the next Dispatch.
            List<Delegate> list = mEventListeners[type];
            bool bContains = false;
            foreach(Delegate func in list)
            {
                if(func == listener)
                {
                    bContains = true;
                    break;
                }
            }
            if (!bContains)
                list.Add(listener);
        }
    }
    /// <summary>
    /// Empties the map but keeps it, unlike RemoveEventListeners(), which sets it to null. Either
    /// way HasEventListener then returns false for every type.
    /// </summary>
    public void RemoveAllEvent()
    {
        if (mEventListeners != null)
            mEventListeners.Clear();
    }
    /// <summary>
    /// Matching is by delegate equality, so the caller must pass a delegate with the same method
    /// and target as the one it added.
    /// </summary>
    public void RemoveEventListener(string type, EventCallback listener)
    {
        DeleteEventListener(type, listener);
    }

    public void RemoveEventListener<T1>(string type, EventCallback<T1> listener)
    {
        DeleteEventListener(type, listener);
    }

    public void RemoveEventListener<T1, T2>(string type, EventCallback<T1, T2> listener)
    {
        DeleteEventListener(type, listener);
    }

    public void RemoveEventListener<T1, T2, T3>(string type, EventCallback<T1, T2, T3> listener)
    {
        DeleteEventListener(type, listener);
    }

    public void RemoveEventListener<T1, T2, T3, T4>(string type, EventCallback<T1, T2, T3, T4> listener)
    {
        DeleteEventListener(type, listener);
    }

    public void RemoveEventListener<T1, T2, T3, T4, T5>(string type, EventCallback<T1, T2, T3, T4, T5> listener)
    {
        DeleteEventListener(type, listener);
    }

    /// <summary>
    /// Removes every entry equal to the listener from the type's list. An unknown type or a null
    /// map does nothing, and if no entry matches the list is still replaced by a copy with the same
    /// contents.
    /// </summary>
    public void DeleteEventListener(string type, Delegate listener)
    {
        if (mEventListeners != null && mEventListeners.ContainsKey(type))
        {
            List<Delegate> lstEvents = mEventListeners[type];
            int nLen = lstEvents.Count;
            // Builds a new list instead of removing in place. A Dispatch that is walking the old
            // list by index during a callback then keeps valid indices and still calls the
            // listeners it started with.
            List<Delegate> lstRet = new List<Delegate>();
            for (int i = 0; i < nLen; i ++)
            {
                if(lstEvents[i].Equals(listener) == false)
                    lstRet.Add(lstEvents[i]);
            }
            // The key stays even when lstRet is empty, which is why HasEventListener checks Count
            // rather than whether the key exists.
            mEventListeners[type] = lstRet;
        }
    }

    /// <summary>
    /// With a type, drops only that type's key. With null, the default, it drops the whole map,
    /// which RegisterEventListener recreates when next needed.
    /// </summary>
    public void RemoveEventListeners(string type = null)
    {
        if(type != null && mEventListeners != null)
            mEventListeners.Remove(type);
        else
            mEventListeners = null;
    }

    /// <summary>
    /// Calls, in list order, each stored listener that is exactly an EventCallback and silently
    /// skips listeners of other arities under the same type. For example, after
    /// AddEventListener&lt;int&gt;("hp", f), Dispatch("hp") calls nothing.
    /// </summary>
    public void Dispatch(string type)
    {
        if (mEventListeners == null || mEventListeners.ContainsKey(type) == false)
            return;
        List<Delegate> list = mEventListeners != null ? mEventListeners[type] : null; 
        // len is read once before the loop, so the number of calls is fixed by the list as it was
        // when dispatching began.
        int len = list == null ? 0 : list.Count;
        if (len > 0)
        {
            for (int i = 0; i < len; i ++)
            {
                // Each call has its own try, so a listener that throws is logged with its stack
                // trace and the loop moves on to the next one.
                try
                {
                    Delegate deleg0 = list[i];                
                    EventCallback callback = deleg0 as EventCallback;
                    if (callback != null) { callback(); }
                }
                catch(Exception res)
                {
                    Logger.Error("执行函数报错" + res.Message + "\n" + res.StackTrace);
                }
            }
        }
    }

    /// <summary>
    /// Same steps as the parameterless form, but the cast needs the exact type argument.
    /// Dispatch("hp", 5L) infers T1 as long and so skips an EventCallback&lt;int&gt; listener, even
    /// though an int would convert to long.
    /// </summary>
    public void Dispatch<T1>(string type, T1 t1)
    {
        if (mEventListeners == null || mEventListeners.ContainsKey(type) == false)
            return;        
        List<Delegate> list = mEventListeners != null ? mEventListeners[type] : null; 
        int len = list == null ? 0 : list.Count;
        if (len > 0)
        {
            for (int i = 0; i < len; i ++)
            {
                try
                {
                    Delegate deleg0 = list[i];                
                    EventCallback<T1> callback = deleg0 as EventCallback<T1>;
                    if (callback != null) { callback(t1); }
                }
                catch(Exception res)
                {
                    Logger.Error("执行函数报错" + res.Message + "\n" + res.StackTrace);
                }
            }
        }
    }

    public void Dispatch<T1, T2>(string type, T1 t1, T2 t2)
    {
        if (mEventListeners == null || mEventListeners.ContainsKey(type) == false)
            return;
        List<Delegate> list = mEventListeners != null ? mEventListeners[type] : null; 
        int len = list == null ? 0 : list.Count;
        if (len > 0)
        {
            for (int i = 0; i < len; i ++)
            {
                try
                {
                    Delegate deleg0 = list[i];                
                    EventCallback<T1, T2> callback = deleg0 as EventCallback<T1, T2>;
                    if (callback != null) { callback(t1, t2); }
                }
                catch(Exception res)
                {
                    Logger.Error("执行函数报错" + res.Message + "\n" + res.StackTrace);
                }
            }
        }
    }

    public void Dispatch<T1, T2, T3>(string type, T1 t1, T2 t2, T3 t3)
    {
        if (mEventListeners == null || mEventListeners.ContainsKey(type) == false)
            return;
        List<Delegate> list = mEventListeners != null ? mEventListeners[type] : null; 
        int len = list == null ? 0 : list.Count;
        if (len > 0)
        {
            for (int i = 0; i < len; i ++)
            {
                try
                {
                    Delegate deleg0 = list[i];                
                    EventCallback<T1, T2, T3> callback = deleg0 as EventCallback<T1, T2, T3>;
                    if (callback != null) { callback(t1, t2, t3); }
                }
                catch(Exception res)
                {
                    Logger.Error("执行函数报错" + res.Message + "\n" + res.StackTrace);
                }
            }
        }
    }

    public void Dispatch<T1, T2, T3, T4>(string type, T1 t1, T2 t2, T3 t3, T4 t4)
    {
        if (mEventListeners == null || mEventListeners.ContainsKey(type) == false)
            return;
        List<Delegate> list = mEventListeners != null ? mEventListeners[type] : null; 
        int len = list == null ? 0 : list.Count;
        if (len > 0)
        {
            for (int i = 0; i < len; i ++)
            {
                try
                {
                    Delegate deleg0 = list[i];                
                    EventCallback<T1, T2, T3, T4> callback = deleg0 as EventCallback<T1, T2, T3, T4>;
                    if (callback != null) { callback(t1, t2, t3, t4); }
                }
                catch(Exception res)
                {
                    Logger.Error("执行函数报错" + res.Message + "\n" + res.StackTrace);
                }
            }
        }
    }

    public void Dispatch<T1, T2, T3, T4, T5>(string type, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5)
    {
        if (mEventListeners == null || mEventListeners.ContainsKey(type) == false)
            return;
        List<Delegate> list = mEventListeners != null ? mEventListeners[type] : null; 
        int len = list == null ? 0 : list.Count;
        if (len > 0)
        {
            for (int i = 0; i < len; i ++)
            {
                try
                {
                    Delegate deleg0 = list[i];                
                    EventCallback<T1, T2, T3, T4, T5> callback = deleg0 as EventCallback<T1, T2, T3, T4, T5>;
                    if (callback != null) { callback(t1, t2, t3, t4, t5); }
                }
                catch(Exception res)
                {
                    Logger.Error("执行函数报错" + res.Message + "\n" + res.StackTrace);
                }
            }
        }
    }

    public void Dispatch<T1, T2, T3, T4, T5, T6>(string type, T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6)
    {
        if (mEventListeners == null || mEventListeners.ContainsKey(type) == false)
            return;
        List<Delegate> list = mEventListeners != null ? mEventListeners[type] : null; 
        int len = list == null ? 0 : list.Count;
        if (len > 0)
        {
            for (int i = 0; i < len; i ++)
            {
                try
                {
                    Delegate deleg0 = list[i];                
                    EventCallback<T1, T2, T3, T4, T5, T6> callback = deleg0 as EventCallback<T1, T2, T3, T4, T5, T6>;
                    if (callback != null) { callback(t1, t2, t3, t4, t5, t6); }
                }
                catch(Exception res)
                {
                    Logger.Error("执行函数报错" + res.Message + "\n" + res.StackTrace);
                }
            }
        }
    }

    /// <summary>
    /// True only if the map exists and the type has a non-empty list; TryGetValue leaves list null
    /// for an unknown type. A list emptied by DeleteEventListener counts as having no listener.
    /// </summary>
    public bool HasEventListener(string type)
    {
        List<Delegate> list = null;
        if (mEventListeners != null)
            mEventListeners.TryGetValue(type, out list);
        if(list == null)
            return false;
        return list.Count > 0;
    }
}
