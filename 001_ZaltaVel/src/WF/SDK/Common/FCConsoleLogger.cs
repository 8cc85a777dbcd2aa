using System;

namespace WF.SDK.Common
{
    /// <summary>
    /// Writes each entry as one line to the console (standard error for errors).
    /// </summary>
    public class FCConsoleLogger : FCBaseLogger
    {
        public const string MODNAME = "FCConsoleLogger";

        private static readonly object _lock = new object();

        public FCConsoleLogger() { }

        public override void Init() { }

        public override void WriteLine(FCLogMessage msg)
        {
            try
            {
                string line = FormatLine(msg);
                lock (_lock)
                {
                    if (msg.Severity >= LogSeverity.Error) Console.Error.WriteLine(line);
                    else Console.Out.WriteLine(line);
                }
            }
            catch
            {
                //don't raise errors here
            }
        }

        public override void Dispose() { }
    }
}
