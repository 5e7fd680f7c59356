/// <summary>
/// The game-wide event bus: one EventDispatcher shared by models, panels and views. Events are
/// named by string; a listener runs only for a Dispatch with the same argument types.
/// </summary>
public static class GameDispatcher
{
    /// <summary>
    /// Every method here forwards to this single instance, so a listener added from any model,
    /// panel or view is reached by any Dispatch of the same name and arity, for as long as the
    /// program runs.
    /// </summary>
    static readonly EventDispatcher msDispatcher = new EventDispatcher();

    public static void AddEventListener(string type, EventCallback listener)
    {
        msDispatcher.AddEventListener(type, listener);
    }

    public static void AddEventListener<T1>(string type, EventCallback<T1> listener)
    {
        msDispatcher.AddEventListener(type, listener);
    }

    public static void AddEventListener<T1, T2>(string type, EventCallback<T1, T2> listener)
    {
        msDispatcher.AddEventListener(type, listener);
    }

    public static void AddEventListener<T1, T2, T3>(string type, EventCallback<T1, T2, T3> listener)
    {
        msDispatcher.AddEventListener(type, listener);
    }

    /// <summary>
    /// Pass the same delegate object that was added: in C#, two lambdas written separately are
    /// unequal even with identical bodies, so removing through a fresh lambda leaves the first one
    /// registered.
    /// </summary>
    public static void RemoveEventListener(string type, EventCallback listener)
    {
        msDispatcher.RemoveEventListener(type, listener);
    }

    public static void RemoveEventListener<T1>(string type, EventCallback<T1> listener)
    {
        msDispatcher.RemoveEventListener(type, listener);
    }

    public static void RemoveEventListener<T1, T2>(string type, EventCallback<T1, T2> listener)
    {
        msDispatcher.RemoveEventListener(type, listener);
    }

    public static void RemoveEventListener<T1, T2, T3>(string type, EventCallback<T1, T2, T3> listener)
    {
        msDispatcher.RemoveEventListener(type, listener);
    }

    public static void Dispatch(string type)
    {
        msDispatcher.Dispatch(type);
    }

    /// <summary>
    /// T1 is inferred from the argument unless written out, e.g. Dispatch("X", 5) dispatches with
    /// T1 = int, so a listener added as EventCallback&lt;long&gt; for "X" does not run.
    /// </summary>
    public static void Dispatch<T1>(string type, T1 arg1)
    {
        msDispatcher.Dispatch(type, arg1);
    }

    public static void Dispatch<T1, T2>(string type, T1 arg1, T2 arg2)
    {
        msDispatcher.Dispatch(type, arg1, arg2);
    }

    public static void Dispatch<T1, T2, T3>(string type, T1 arg1, T2 arg2, T3 arg3)
    {
        msDispatcher.Dispatch(type, arg1, arg2, arg3);
    }
}
