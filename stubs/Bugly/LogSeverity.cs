// Stand-in for the Bugly crash-reporting SDK: the log level that ConfigAutoReportLogLevel takes.
public enum LogSeverity
{
    LogError,
}
