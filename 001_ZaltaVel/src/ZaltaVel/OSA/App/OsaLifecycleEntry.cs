using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// The fields of one OSA-LIFECYCLE log line (see OsaJobLifecycleLog.Build). Extra holds
    /// further key/value pairs in the order they were added.
    /// </summary>
    public class OsaLifecycleEntry
    {
        public string Phase { get; set; }
        public string Event { get; set; }
        public string JobId { get; set; }
        public string UiSessionId { get; set; }
        public string DeviceSerial { get; set; }
        public string MfpJobId { get; set; }
        public JobStatus? Status { get; set; }
        public JobStatus? PreviousStatus { get; set; }
        public double? PhaseMs { get; set; }
        public double? TotalMs { get; set; }
        public int? RecipientCount { get; set; }
        public long? FileBytes { get; set; }
        public string Result { get; set; }
        public string ErrorCode { get; set; }
        public string PrireNiaJobId { get; set; }
        public string Detail { get; set; }

        private readonly List<KeyValuePair<string, string>> _extra = new List<KeyValuePair<string, string>>();

        public IEnumerable<KeyValuePair<string, string>> Extra => _extra;

        public void Add(string key, string value)
        {
            _extra.Add(new KeyValuePair<string, string>(key, value));
        }

        /// <summary>Written like the other millisecond fields ("n1", invariant culture).</summary>
        public void Add(string key, double value)
        {
            Add(key, value.ToString("n1", CultureInfo.InvariantCulture));
        }
    }
}
