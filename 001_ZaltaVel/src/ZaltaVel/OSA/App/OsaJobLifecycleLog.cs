/*
 * Formats and writes one-line log records for OSA job lifecycle events under the OsaLifecycle
 * module. Create seeds an OsaLifecycleEntry with identity fields from a job and a session, callers
 * fill in more fields, and Build renders "OSA-LIFECYCLE key=value ..." text with a UTC timestamp,
 * skipping empty values. Sanitize keeps each value on one line and replaces double quotes and
 * pipes, so keys and values stay separable. Write and WriteFailure choose severity and verbocity.
 * The API-call, summary and raw-body helpers do nothing unless the log filter passes Everything.
 */
using System;
using System.Text;
using WF.SDK.Common;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// Single line per lifecycle event under <see cref="MODNAME"/> (see <see cref="PREFIX"/>).
    /// </summary>
    public static class OsaJobLifecycleLog
    {
        public const string PREFIX = "OSA-LIFECYCLE";
        public const string MODNAME = "OsaLifecycle";

        /// <summary>
        /// Returns empty text for a null entry. Field order is fixed: timestamp, identity fields,
        /// numeric fields only when they have values, result and codes, Extra pairs in enumeration
        /// order, and detail last.
        /// </summary>
        public static string Build(OsaLifecycleEntry entry)
        {
            if (entry == null)
                return "";

            var sb = new StringBuilder(256);
            sb.Append(PREFIX);
            // The timestamp is taken when the line is built, not when the entry was created.
            Append(sb, "ts", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture));
            Append(sb, "phase", entry.Phase);
            Append(sb, "event", entry.Event);
            Append(sb, "job", entry.JobId);
            Append(sb, "ui", entry.UiSessionId);
            Append(sb, "device", entry.DeviceSerial);
            Append(sb, "mfpJob", entry.MfpJobId);
            if (entry.Status.HasValue)
                Append(sb, "status", entry.Status.Value.ToString());
            if (entry.PreviousStatus.HasValue)
                Append(sb, "prevStatus", entry.PreviousStatus.Value.ToString());
            if (entry.PhaseMs.HasValue)
                Append(sb, "phaseMs", entry.PhaseMs.Value.ToString("n1", System.Globalization.CultureInfo.InvariantCulture));
            if (entry.TotalMs.HasValue)
                Append(sb, "totalMs", entry.TotalMs.Value.ToString("n1", System.Globalization.CultureInfo.InvariantCulture));
            if (entry.RecipientCount.HasValue)
                Append(sb, "recipients", entry.RecipientCount.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (entry.FileBytes.HasValue)
                Append(sb, "bytes", entry.FileBytes.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Append(sb, "result", entry.Result);
            Append(sb, "errorCode", entry.ErrorCode);
            Append(sb, "wfJob", entry.PrireNiaJobId);
            foreach (var kv in entry.Extra)
                Append(sb, kv.Key, kv.Value);
            Append(sb, "detail", entry.Detail);

            return sb.ToString();
        }

        /// <summary>Single-line safe for KeyValue parsing.</summary>
        public static string Sanitize(string value)
        {
            // Tabs and line breaks become spaces, double quotes and pipes become single quotes,
            // and other control characters become spaces. Space runs are then collapsed and the
            // ends trimmed. For example, "a\r\n|b" gives "a  'b" after the loop and "a 'b" after
            // collapsing.
            if (string.IsNullOrEmpty(value))
                return "";

            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\r' || c == '\n' || c == '\t')
                    sb.Append(' ');
                else if (c == '"' || c == '|')
                    sb.Append('\'');
                else if (char.IsControl(c))
                    sb.Append(' ');
                else
                    sb.Append(c);
            }
            // Collapse runs of spaces in detail tails.
            var s = sb.ToString();
            // The loop is needed because one Replace pass leaves longer runs partly collapsed.
            // Three spaces become two after the first pass and one after the second.
            while (s.Contains("  "))
                s = s.Replace("  ", " ");
            return s.Trim();
        }

        private static void Append(StringBuilder sb, string key, string value)
        {
            // The key is left out entirely when the value is null or empty, or when it sanitizes
            // to nothing, such as whitespace only.
            if (string.IsNullOrEmpty(value))
                return;
            var v = Sanitize(value);
            if (v.Length == 0)
                return;
            sb.Append(' ');
            sb.Append(key);
            sb.Append('=');
            // Values containing spaces are wrapped in double quotes. Sanitize has already turned
            // any inner double quote into a single quote, so the wrapping quotes stay balanced.
            if (v.IndexOf(' ') >= 0)
            {
                sb.Append('"');
                sb.Append(v);
                sb.Append('"');
            }
            else
            {
                sb.Append(v);
            }
        }

        /// <summary>Build an entry from a job and/or session with common identity fields filled.</summary>
        public static OsaLifecycleEntry Create(
            string phase,
            string lifecycleEvent,
            OsaFaxJob job = null,
            OsaDeviceSession sess = null,
            string jobId = null)
        {
            // JobId comes from the job when one is given, otherwise from jobId, otherwise it is
            // empty.
            var e = new OsaLifecycleEntry
            {
                Phase = phase,
                Event = lifecycleEvent,
                JobId = job != null ? job.JobId : (jobId ?? "")
            };
            if (job != null)
            {
                e.Status = job.JobStatus;
                e.TotalMs = job.TotalElapsedMs;
                e.MfpJobId = job.MfpJobId;
            }
            if (sess != null)
            {
                e.UiSessionId = sess.UiSessionId;
                // The serial is empty when the session has no device or the device's serial number
                // is null.
                e.DeviceSerial = sess.OsaDevice?.SerialNumber ?? "";
            }
            return e;
        }

        /// <summary>Write at the given severity and log verbocity.</summary>
        public static void Write(
            OsaLifecycleEntry entry,
            LogSeverity severity = LogSeverity.Info,
            LogVerbocity verbocity = LogVerbocity.Verbose)
        {
            if (entry == null)
                return;
            AppLog.WriteLine(Build(entry), MODNAME, severity, verbocity);
        }

        /// <summary>Write a failure at Quiet verbocity, defaulting the result to FAIL.</summary>
        public static void WriteFailure(OsaLifecycleEntry entry, LogSeverity severity = LogSeverity.Error)
        {
            if (entry == null)
                return;
            // Result is filled in only when the caller left it empty, so a more specific result is
            // kept. The line is written at Quiet verbocity instead of the Verbose default.
            if (string.IsNullOrEmpty(entry.Result))
                entry.Result = "FAIL";
            Write(entry, severity, LogVerbocity.Quiet);
        }

        /// <summary>Back-compat thin wrapper (Verbose default).</summary>
        public static void Write(string phase, string lifecycleEvent, OsaFaxJob job, OsaDeviceSession sess = null, string jobId = null)
        {
            // Same output as calling Create and then the entry-based Write with its defaults.
            Write(Create(phase, lifecycleEvent, job, sess, jobId), LogSeverity.Info, LogVerbocity.Verbose);
        }

        // ------------------------------------------------------------------
        // MFP API call logging (Everything only)
        // ------------------------------------------------------------------

        /// <summary>One line per MFP API call; hidden unless log verbocity is Everything.</summary>
        public static void WriteApiCall(
            OsaFaxJob job,
            OsaDeviceSession sess,
            string call,
            double callMs,
            bool success,
            int? chunk = null,
            int? totalChunks = null,
            long? requestBytes = null,
            string errorDetail = null)
        {
            // The filter is checked first, so no entry is built when Everything is filtered out.
            if (!WF.SDK.Common.LogHelper.CheckFilter(LogVerbocity.Everything))
                return;
            var e = Create("API", "CALL", job, sess);
            e.Result = success ? "OK" : "FAIL";
            e.PhaseMs = callMs;
            e.FileBytes = requestBytes;
            // With no error text, Detail is empty and Build omits it.
            e.Detail = errorDetail ?? "";
            // These pairs go into Extra and print between wfJob and detail. For example, chunk 2
            // of 5 yields "call=... index=2 of=5".
            e.Add("call", call);
            if (chunk.HasValue)
                e.Add("index", chunk.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (totalChunks.HasValue)
                e.Add("of", totalChunks.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // A failed call is logged at Error severity but still only at Everything verbocity.
            Write(e, success ? LogSeverity.Info : LogSeverity.Error, LogVerbocity.Everything);
        }

        public static void WriteApiSummary(
            OsaFaxJob job,
            OsaDeviceSession sess,
            double totalApiMs,
            int callCount,
            int successCount,
            int failCount,
            long totalBytes)
        {
            if (!WF.SDK.Common.LogHelper.CheckFilter(LogVerbocity.Everything))
                return;
            var e = Create("API", "CALL_SUMMARY", job, sess);
            // Result depends only on failCount; callCount and successCount are reported but not
            // checked.
            e.Result = failCount == 0 ? "OK" : "FAIL";
            e.PhaseMs = totalApiMs;
            e.FileBytes = totalBytes;
            e.Add("calls", callCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            e.Add("succeeded", successCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            e.Add("failed", failCount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Write(e, LogSeverity.Info, LogVerbocity.Everything);
        }

        // ------------------------------------------------------------------
        // Failed request body logging (Everything only)
        // ------------------------------------------------------------------

        /// <summary>True when verbocity is Everything and unparsable request bodies may be logged.</summary>
        public static bool CanLogFailedRequestBody()
        {
            return WF.SDK.Common.LogHelper.CheckFilter(LogVerbocity.Everything);
        }

        /// <summary>
        /// Entry for a failed TryGetJobRequestData with the body length and the flattened raw body;
        /// null unless verbocity is Everything and the body is not empty.
        /// </summary>
        public static string BuildFailedRequestBodyEntry(
            string phase,
            OsaFaxJob job,
            OsaDeviceSession sess,
            string jobId,
            string rawBody,
            string errorCode)
        {
            // Returns null rather than empty text, both when the filter blocks Everything and when
            // there is no body. WriteFailedRequestBody skips either case.
            if (!CanLogFailedRequestBody())
                return null;
            if (string.IsNullOrEmpty(rawBody))
                return null;

            var e = Create(phase, "RAW_BODY", job, sess, jobId);
            e.Result = "FAIL";
            e.ErrorCode = errorCode;
            e.Add("bodyChars", rawBody.Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
            e.Detail = "Unparsable request body logged because log verbocity is Everything. " +
                "It may contain fax numbers, subject, and email.";
            // The raw body is added after Build with only its line breaks flattened, not
            // sanitized, so quotes, pipes and tabs stay as received. body= is always the last
            // field.
            return Build(e) + " body=" + Flatten(rawBody);
        }

        /// <summary>Collapse line breaks to single spaces.</summary>
        public static string Flatten(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";
            // "\r\n" is replaced first so a CRLF pair becomes one space instead of two.
            return value.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>Log unparsable request body — Everything verbocity only.</summary>
        public static void WriteFailedRequestBody(
            string phase,
            OsaFaxJob job,
            OsaDeviceSession sess,
            string jobId,
            string rawBody,
            string errorCode)
        {
            // The Everything check happens inside BuildFailedRequestBodyEntry, which returns null
            // when it fails.
            var line = BuildFailedRequestBodyEntry(phase, job, sess, jobId, rawBody, errorCode);
            if (string.IsNullOrEmpty(line))
                return;
            AppLog.WriteLine(line, MODNAME, LogSeverity.Error, LogVerbocity.Everything);
        }
    }
}
