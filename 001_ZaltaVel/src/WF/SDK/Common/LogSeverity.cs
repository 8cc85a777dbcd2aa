/*
 * Ranks log entries from Info (1) up to UnhandledError (5).
 */
namespace WF.SDK.Common
{
    public enum LogSeverity
    {
        Info = 1,
        Status = 2,
        Warning = 3,
        Error = 4,
        UnhandledError = 5,
    }
}
