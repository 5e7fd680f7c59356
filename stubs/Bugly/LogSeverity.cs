// Stand-in for the Bugly crash-reporting SDK: the log levels, lowest first; ConfigAutoReportLogLevel
// takes the lowest that is reported.
public enum LogSeverity
{
    LogInfo,
    LogError,
    LogException,
}
