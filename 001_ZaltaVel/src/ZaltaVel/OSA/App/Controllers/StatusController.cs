using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;

using WF.SDK.Common;

namespace ZaltaVel.OSA.App.Controllers
{
    /// <summary>
    /// GET /status or GET /status/{jobId} — reports current fax job status.
    /// MFP polls this continuously via the status screen to monitor scan/transfer progress.
    ///
    /// Key behavior:
    /// - Looks up the session via AppCache, then finds the OsaFaxJob by jobId.
    /// - When job is COMPLETED: sets redirect to /Main with 10-second delay so the user
    ///   sees the success message briefly, then returns to the main menu.
    /// - When job is CANCELED: 8-second redirect.
    /// - If session/job is missing: JOB_FAILED + same redirect path.
    /// </summary>
    [ApiController]
    [Route("/[controller]")]
    [Route("/[controller]/{jobId?}")]
    public class StatusController : ControllerBase
    {
        // ── Constants ───────────────────────────────────────────

        private const string MODNAME = "StatusController";

        /// <summary>
        /// Short logging/diagnostic code for status polls where the MFP has a jobId but the API
        /// cannot resolve it to a live OSA session/job object.
        /// </summary>
        public const string ERR_JOB_NOT_FOUND = "JOB_NOT_FOUND";

        /// <summary>
        /// Unresolved, unsubmitted and failed jobs all redirect after 12 seconds, longer than
        /// completed (10 s) or canceled (8 s).
        /// </summary>
        private const int JOB_MISSING_REDIRECT_MS = 12000;
        private const string JOB_MISSING_DESCRIPTION = "This fax job is no longer available. Please start over.";

        // ── Endpoint ────────────────────────────────────────────

        [HttpGet]
        public IActionResult Get(string jobId = null)
        {
            // The finally block reads start on every exit, including the 204 return and thrown
            // exceptions.
            DateTime start = DateTime.Now;

            // Keep public MFP-visible status body discipline. Do not include diagnostic strings, codes,
            // reasons, or counters in the user/device status response.
            string retString = "";

            try
            {
                AppLog.WriteLine("StatusController Get() Called. Jobid: " + jobId, StatusController.MODNAME, LogSeverity.Info, LogVerbocity.Verbose);

                HttpRequest request = base.HttpContext.Request;
                HttpResponse response = base.HttpContext.Response;

                // A missing jobId gets 204 with no body, returned before text/plain is set.
                if (string.IsNullOrEmpty(jobId))
                {
                    AppLog.WriteLine("JobId is empty.", StatusController.MODNAME, LogSeverity.Warning, LogVerbocity.Quiet);
                    return base.NoContent();
                }

                // Capture the reason this status can no longer see the fax job.
                OsaDeviceSession session = null;
                OsaFaxJob faxJob = null;
                // A throw from either lookup is only logged. The request then falls through to the
                // missing-job reply. If GetSession throws or returns null, session stays null or
                // GetFaxJob throws, so faxJob stays null.
                try
                {
                    session = AppCache.GetSession(request);
                    faxJob = session.GetFaxJob(jobId);
                }
                catch (System.Exception ex)
                {
                    AppLog.WriteLine(ex, StatusController.MODNAME, "", LogSeverity.Error, LogVerbocity.Silent);
                }

                // Set before either 200 return so the device always receives plain text.
                response.ContentType = "text/plain";

                if (faxJob == null)
                {
                    OsaLifecycleEntry missingEntry = OsaJobLifecycleLog.Create(OsaLifecyclePhase.STATUS, OsaLifecycleEvent.MISSING, null, session, jobId);

                    missingEntry.ErrorCode = StatusController.ERR_JOB_NOT_FOUND;
                    // A null session means GetSession threw or returned null. A non-null one means
                    // the job lookup failed or found nothing.
                    missingEntry.Detail = (session == null ? "No session was found for the status request." : "The session was found but the job was not in it.");

                    OsaJobLifecycleLog.WriteFailure(missingEntry, LogSeverity.Warning);

                // Provide a terminal failed status when the latest OSA job can no longer be resolved.
                // Diagnostics remain in API lifecycle logs only.
                return base.Ok(this.CreateStatusString(JobStatus.JOB_FAILED, showImage: false, showCancelButton: false, true, "/Main", StatusController.JOB_MISSING_REDIRECT_MS, StatusController.JOB_MISSING_DESCRIPTION));
                }

                // Terminal statuses carry an OK button and a /Main redirect. In-progress statuses
                // omit the redirect so the status screen keeps polling. Only the scan phases offer
                // cancel. Unlisted values, such as an integer cast outside the enum, fall to
                // default.
                switch (faxJob.JobStatus)
                {
                    case JobStatus.JOB_COMPLETED:
                        retString = this.CreateStatusString(faxJob.JobStatus, showImage: false, showCancelButton: false, true, "/Main", 10000);
                        break;
                    case JobStatus.JOB_CANCELED:
                        retString = this.CreateStatusString(faxJob.JobStatus, showImage: false, showCancelButton: false, true, "/Main", 8000);
                        break;
                    case JobStatus.UNSUBMITTED:
                    case JobStatus.JOB_FAILED:
                        retString = this.CreateStatusString(faxJob.JobStatus, showImage: false, showCancelButton: false, true, "/Main", StatusController.JOB_MISSING_REDIRECT_MS);
                        break;
                    case JobStatus.SCAN_STARTED:
                    case JobStatus.SCAN_COMPLETED:
                        retString = this.CreateStatusString(faxJob.JobStatus, showImage: true, showCancelButton: true);
                        break;
                    case JobStatus.FAX_STARTED:
                        retString = this.CreateStatusString(faxJob.JobStatus, showImage: true, showCancelButton: false);
                        break;
                    default:
                        retString = this.CreateStatusString(faxJob.JobStatus, showImage: true, showCancelButton: false);
                        break;
                }
                return base.Ok(retString);
            }
            finally
            {
                // Written to Trace rather than AppLog, and timed with local wall-clock time.
                System.Diagnostics.Trace.WriteLine("Status (Get): took " + DateTime.Now.Subtract(start).TotalMilliseconds.ToString("n1") + "ms. JobId: " + jobId);
            }
        }

        // ── Helpers ─────────────────────────────────────────────

        /// <summary>
        /// Builds the pipe-delimited status string the MFP firmware parses.
        /// Format: "status:{enum}|description:{text}|show-image:{bool}|show-cancel-button:{bool}|show-ok-button:{bool}|{redirect}|{delay_ms}"
        /// The redirect fields are optional — omitted when redirectUrl is null.
        /// </summary>
        public string CreateStatusString(JobStatus status, bool showImage, bool showCancelButton, bool showOkButton = false, string redirectUrl = null, int redirectDelayMs = 0, string description = null)
        {
            // Fields are written in a fixed order. bool.ToString gives "True" or "False". A 10000
            // ms redirect to /Main ends the string with "|/Main|10000".
            string retVal = "status:" + RemoveSeparators(status.ToDisplayName());
            retVal += "|description:" + RemoveSeparators(description ?? status.ToDisplayDesc());
            retVal += "|show-image:" + showImage.ToString();
            retVal += "|show-cancel-button:" + showCancelButton.ToString();
            retVal += "|show-ok-button:" + showOkButton.ToString();
            // Redirect fields are positional, not labeled. The delay is only written after a URL,
            // and a zero or negative delay is dropped.
            if (!string.IsNullOrEmpty(redirectUrl))
            {
                retVal += "|" + redirectUrl;
                if (redirectDelayMs > 0)
                {
                    retVal += "|" + redirectDelayMs.ToString();
                }
            }
            return retVal;
        }

        /// <summary>
        /// A pipe inside text would split a field, so it becomes a space. Null or empty text yields
        /// "", so the label is still written.
        /// </summary>
        private static string RemoveSeparators(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            return value.Replace('|', ' ').Trim();
        }
    }
}
