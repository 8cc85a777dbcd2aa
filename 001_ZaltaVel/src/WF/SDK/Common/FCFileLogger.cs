using System;
using System.Collections.Concurrent;
using System.IO;

namespace WF.SDK.Common
{
    /// <summary>
    /// Appends one line per entry to folder/fileName. Every logger writing the same file shares
    /// one lock, so lines from several threads or logger instances never interleave.
    /// </summary>
    public class FCFileLogger : FCBaseLogger
    {
        public const string MODNAME = "FCFileLogger";

        private static readonly ConcurrentDictionary<string, object> _fileLocks = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string FilePath { get; }

        public FCFileLogger(string folder, string fileName, string name)
        {
            FilePath = Path.GetFullPath(Path.Combine(folder ?? "", fileName));
        }

        protected object FileLock => _fileLocks.GetOrAdd(FilePath, _ => new object());

        public override void Init()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            }
            catch
            {
                //don't raise errors here
            }
        }

        public override void WriteLine(FCLogMessage msg)
        {
            try
            {
                string line = ToLine(msg);
                lock (FileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    // Only a logger with a header needs to know whether the file is new.
                    string header = Header(msg);
                    if (header != null && File.Exists(FilePath) && new FileInfo(FilePath).Length > 0) header = null;
                    File.AppendAllText(FilePath, (header == null ? "" : header + Environment.NewLine) + line + Environment.NewLine);
                }
            }
            catch
            {
                //don't raise errors here
            }
        }

        /// <summary>The line written for one entry.</summary>
        protected virtual string ToLine(FCLogMessage msg) => FormatLine(msg);

        /// <summary>A first line for a new file, or null for none.</summary>
        protected virtual string Header(FCLogMessage msg) => null;

        public override void Dispose() { }
    }
}
