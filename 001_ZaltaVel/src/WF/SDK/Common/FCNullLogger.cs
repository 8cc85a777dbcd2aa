/*
 * Logger that discards everything: Init, Dispose and each WriteLine overload it overrides have
 * empty bodies, so selecting it turns logging off while callers still hold a working logger
 * object.
 */
using System;
using System.Collections.Generic;

namespace WF.SDK.Common
{
    public class FCNullLogger : FCBaseLogger
    {
        public const string MODNAME = "FCNullLogger";

        public FCNullLogger() { }

        //-------------
        //Init
        //-------------
        public override void Init() { }

        //-------------
        //Write
        //-------------
        public override void WriteLine(string message, LogSeverity severity, LogVerbocity verbocity) { }

        /// <summary>
        /// Default parameter values are taken from the type the call is made through, so calls via
        /// the base type use the base's defaults; either way nothing is written.
        /// </summary>
        public override void WriteLine(List<string> messages, LogSeverity severity = LogSeverity.Info, LogVerbocity verbocity = LogVerbocity.Verbose) { }

        public override void WriteLine(string message, string moduleName, LogSeverity severity, LogVerbocity verbocity) { }

        public override void WriteLine(string message, string moduleName, string user, LogSeverity severity, LogVerbocity verbocity) { }
        
        public override void WriteLine(Exception e, string moduleName = "", string user = "", LogSeverity severity = LogSeverity.Error, LogVerbocity verbocity = LogVerbocity.Silent) { }
       
        public override void WriteLine(FCLogMessage msg, LogVerbocity verbocity) { }

        public override void WriteLine(FCLogMessage msg) { }

        //-------------
        //Dispose
        //-------------
        public override void Dispose() { }

    }
}
