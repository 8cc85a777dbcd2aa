/*
 * Gives the application static log calls that forward to one shared logger built from the admin
 * configuration. Every public method ends in Write, which checks the filter, fetches the logger
 * (creating it under a lock on first need) and invokes the matching ILogger overload inside a
 * catch-all. The shortcut methods differ only in their default severity and verbocity.
 */
using System;
using WF.SDK.Common;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// The application's log: one logger of AdminConfig.LogType, made on first use. Entries are
    /// filtered by LogHelper.CheckFilter against AdminConfig.LogVerbocity. Logging never throws.
    /// </summary>
    public static class AppLog
    {
        private static readonly object _sync = new object();
        private static ILogger _logger;

        private static ILogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    lock (_sync)
                    {
                        if (_logger == null)
                        {
                            // Reading AppConfig.AdminConfig here loads AdminConfig.xml if it isn't
                            // loaded yet. The field is assigned only after Init, so another thread
                            // never sees a logger that hasn't been initialized. If GetLogger or
                            // Init throws, _logger stays null, Write swallows the error, and the
                            // next call tries again.
                            var logger = LogHelper.GetLogger(AppConfig.AdminConfig.LogType);
                            logger.Init();
                            _logger = logger;
                        }
                    }
                }
                return _logger;
            }
        }

        private static void Write(Action<ILogger> write, LogVerbocity verbocity)
        {
            try
            {
                // The filter is checked before Logger is read, so an entry that is filtered out
                // never creates the logger or loads the configuration.
                if (!LogHelper.CheckFilter(verbocity)) return;
                write(Logger);
            }
            catch
            {
                // logging never throws into the caller
            }
        }

        public static void WriteLine(string message, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose)
            => Write(l => l.WriteLine(message, severity, verbocity), verbocity);

        public static void WriteLine(string message, string moduleName, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose)
            => Write(l => l.WriteLine(message, moduleName, severity, verbocity), verbocity);

        public static void WriteLine(string message, string moduleName, string user, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose)
            => Write(l => l.WriteLine(message, moduleName, user, severity, verbocity), verbocity);

        /// <summary>
        /// The exception overload defaults to Error and Silent, matching WriteError.
        /// </summary>
        public static void WriteLine(Exception e, string moduleName = "", string user = "", LogSeverity severity = LogSeverity.Error, LogVerbocity verbocity = LogVerbocity.Silent)
            => Write(l => l.WriteLine(e, moduleName, user, severity, verbocity), verbocity);

        /// <summary>
        /// The four shortcuts only preset severity and verbocity: Info and Verbose, Status and
        /// Verbose, Warning and Quiet, Error and Silent. Module and user default to empty strings
        /// rather than null.
        /// </summary>
        public static void WriteInfo(string message, string moduleName = "", string user = "", LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose)
            => WriteLine(message, moduleName, user, severity, verbocity);

        public static void WriteStatus(string message, string moduleName = "", string user = "", LogSeverity severity = LogSeverity.Status, LogVerbocity verbocity = LogVerbocity.Verbose)
            => WriteLine(message, moduleName, user, severity, verbocity);

        public static void WriteWarn(string message, string moduleName = "", string user = "", LogSeverity severity = LogSeverity.Warning, LogVerbocity verbocity = LogVerbocity.Quiet)
            => WriteLine(message, moduleName, user, severity, verbocity);

        public static void WriteError(string message, string moduleName = "", string user = "", LogSeverity severity = LogSeverity.Error, LogVerbocity verbocity = LogVerbocity.Silent)
            => WriteLine(message, moduleName, user, severity, verbocity);
    }
}
