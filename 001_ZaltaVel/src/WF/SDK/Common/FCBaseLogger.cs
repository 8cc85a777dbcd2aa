/*
 * Supplies the convenience logging overloads for concrete loggers: each overload turns its
 * arguments into an FCLogMessage, gates it by verbocity, and passes it to the one abstract write.
 * A subclass provides Init, that single-message write and Dispose, and can use FormatLine for a
 * shared text layout.
 */
using System;
using System.Collections.Generic;

namespace WF.SDK.Common
{
    /// <summary>
    /// Base for the loggers. The string and exception overloads build an FCLogMessage and pass it
    /// through WriteLine(msg, verbocity), which drops it unless LogHelper.CheckFilter lets the
    /// verbocity through. Subclasses only have to write one FCLogMessage.
    /// </summary>
    public abstract class FCBaseLogger : ILogger
    {
        public abstract void Init();

        public abstract void WriteLine(FCLogMessage msg);

        public abstract void Dispose();

        /// <summary>
        /// The module stays null here; severity defaults to Info and verbocity to Verbose.
        /// </summary>
        public virtual void WriteLine(string message, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose)
        {
            WriteLine(new FCLogMessage(message, null, severity), verbocity);
        }

        public virtual void WriteLine(List<string> messages, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose)
        {
            // A null list writes nothing, and each string becomes its own entry that passes the
            // filter separately.
            if (messages == null) return;
            foreach (var message in messages)
            {
                WriteLine(message, severity, verbocity);
            }
        }

        public virtual void WriteLine(string message, string moduleName, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose)
        {
            WriteLine(new FCLogMessage(message, moduleName, severity), verbocity);
        }

        public virtual void WriteLine(string message, string moduleName, string user, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose)
        {
            WriteLine(new FCLogMessage(message, moduleName, severity, user), verbocity);
        }

        public virtual void WriteLine(Exception e, string moduleName = "", string user = "", LogSeverity severity = LogSeverity.Error, LogVerbocity verbocity = LogVerbocity.Silent)
        {
            // Unlike the text overloads, this defaults to Error and Silent, and a null exception
            // produces no entry.
            if (e == null) return;
            WriteLine(new FCLogMessage(e, moduleName, severity, user), verbocity);
        }

        public virtual void WriteLine(FCLogMessage msg, LogVerbocity verbocity)
        {
            // A null message is dropped before the filter is consulted, and calling the
            // single-argument WriteLine directly skips this filter.
            if (msg != null && LogHelper.CheckFilter(verbocity))
            {
                WriteLine(msg);
            }
        }

        /// <summary>
        /// One readable line: UTC time, severity, module, user and message.
        /// </summary>
        protected static string FormatLine(FCLogMessage msg)
        {
            // InvariantCulture keeps the timestamp format independent of the thread culture.
            // Severity is left-aligned in eight characters, so Info becomes Info plus four spaces,
            // and the Z is literal text.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "{0:yyyy-MM-dd HH:mm:ss.fff}Z {1,-8} [{2}] ({3}) {4}",
                msg.UtcDate, msg.Severity, msg.ModuleName, msg.UserName, msg.Message);
        }
    }
}
