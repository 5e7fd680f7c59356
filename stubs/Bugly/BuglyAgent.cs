// Stand-in for the Bugly crash-reporting SDK: BuglyAgent logs each call locally and, once
// initialised, hears the engine's log and logs a report line (message and stack) for each error or
// exception at or above the auto-report level; nothing is sent anywhere.
using UnityEngine;

public static class BuglyAgent
{
    private static bool _initialized;
    private static LogSeverity _autoReportLevel = LogSeverity.LogError;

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
        _autoReportLevel = level;
        Log("auto report level " + level);
    }

    public static void ConfigAutoQuitApplication(bool autoQuit)
    {
        Log("auto quit " + autoQuit);
    }

    public static void InitWithAppId(string appId)
    {
        if (!_initialized)
            Application.logMessageReceived += OnLogMessage;
        _initialized = true;
        Log("init " + appId);
    }

    // The agent's own log handler: an error or exception at or above the level is reported.
    private static void OnLogMessage(string condition, string stackTrace, LogType type)
    {
        LogSeverity severity = type == LogType.Exception ? LogSeverity.LogException : type == LogType.Error ? LogSeverity.LogError : LogSeverity.LogInfo;
        if (severity >= _autoReportLevel)
            Log("report " + severity + ": " + condition + "\n" + stackTrace);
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
