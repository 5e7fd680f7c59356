/// <summary>
/// Abstract hook that receives a Unity log message, its stack trace and its log type.
/// </summary>
public abstract class BuglyCallback
{
    public abstract void OnApplicationLogCallbackHandler(string condition, string stackTrace, UnityEngine.LogType type);
}
