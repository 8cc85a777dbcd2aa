/*
 * Declares a disposable logging contract: Init, then WriteLine overloads that take a message, a
 * message list, a module name and user, an exception, or an FCLogMessage, each tagged with a
 * severity and a verbosity.
 */
using System;
using System.Collections.Generic;

 
namespace WF.SDK.Common
{
    /// <summary>
    /// Interface definition for Loggers
    /// </summary>
    public interface ILogger : IDisposable
    {

        //==================================
        #region Methods

        void Init();
        void WriteLine(string message, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose);
        void WriteLine(List<string> messages, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose);
        void WriteLine(string message, string moduleName, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose);
        void WriteLine(string message, string moduleName, string user, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose);
        /// <summary>
        /// Unlike the text overloads, exceptions default to Error severity and Silent verbosity,
        /// and module name and user default to empty strings.
        /// </summary>
        void WriteLine(Exception e, string moduleName = "", string user = "", LogSeverity severity = LogSeverity.Error, LogVerbocity verbocity = LogVerbocity.Silent);
        void WriteLine(FCLogMessage msg);
        void WriteLine(FCLogMessage msg, LogVerbocity verbocity);

        #endregion Methods

    }
}
