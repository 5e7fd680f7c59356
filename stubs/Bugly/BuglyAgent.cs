// Stand-in for the Bugly crash-reporting SDK: BuglyAgent logs each call locally; nothing is
// reported anywhere and no exception handler is installed.
using UnityEngine;

public static class BuglyAgent
{
    private static bool _initialized;

    public static bool IsInitialized
    {
        get { return _initialized; }
    }

    public static void ConfigDebugMode(bool enable)
    {
        Log("debug mode " + enable);
    }

    public static void ConfigDefault(string channel, string version, string user, long delay)
    {
        Log("channel " + channel + ", version " + version + ", user " + user + ", delay " + delay);
    }

    public static void ConfigAutoReportLogLevel(LogSeverity level)
    {
        Log("auto report level " + level);
    }

    public static void ConfigAutoQuitApplication(bool autoQuit)
    {
        Log("auto quit " + autoQuit);
    }

    public static void InitWithAppId(string appId)
    {
        _initialized = true;
        Log("init " + appId);
    }

    public static void EnableExceptionHandler()
    {
        Log("exception handler on");
    }

    public static void SetUserId(string userId)
    {
        Log("user " + userId);
    }

    private static void Log(string message)
    {
        Debug.Log("[Bugly] " + message);
    }
}
