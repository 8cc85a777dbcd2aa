/*
 * Handles a cancel request for a fax job named in the URL and answers with one of three plain-text
 * codes: CANCELED, NOT_CANCELLABLE or NOT_FOUND. The job is found through the session cache, and
 * the decision to cancel is left to the job's TryCancel. Accepted cancels and requests for missing
 * jobs are recorded in the job lifecycle log.
 */
using ZaltaVel.OSA.App;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Diagnostics;
using System.Threading.Channels;
using WF.SDK.Api;
using WF.SDK.Common;
using WF.SDK.Models;
using static WF.SDK.Common.LogSeverity;
using static WF.SDK.Common.LogVerbocity;

namespace ZaltaVel.OSA.App.Controllers
{
    [ApiController]
    [Microsoft.AspNetCore.Mvc.Route("/[controller]")]
    [Microsoft.AspNetCore.Mvc.Route("/[controller]/{jobId?}")]
    public class CancelController : ControllerBase
    {
        const string MODNAME = "CancelController";
        /// <summary>
        /// These strings are the entire response body, sent as text/plain, so clients compare
        /// against them exactly.
        /// </summary>
        public const string RESULT_CANCELED = "CANCELED";
        public const string RESULT_NOT_CANCELLABLE = "NOT_CANCELLABLE";
        public const string RESULT_NOT_FOUND = "NOT_FOUND";


        /// <summary>
        /// Reached as /Cancel or /Cancel/{jobId}; a request without an id ends as NOT_FOUND. The
        /// finally block traces the elapsed time on every return path.
        /// </summary>
        [HttpGet]
        public IActionResult Get(string? jobId = null)
        {
            var time = DateTime.Now;

            try
            {
                AppLog.WriteLine("CancelController Get() Called. Jobid: " + jobId, MODNAME, Info, Verbose);

                if (string.IsNullOrEmpty(jobId))
                {
                    AppLog.WriteLine("No jobId was provided.", MODNAME, Error, Quiet);
                    return Result(RESULT_NOT_FOUND);
                }

                OsaDeviceSession? session = null;
                OsaFaxJob? job = null;
                // Any lookup failure, such as no session for the id, is logged and leaves job
                // null, so the request is answered as NOT_FOUND instead of as an error.
                try
                {
                    //now find the osa session this should map to
                    session = AppCache.GetSessionByJobId(jobId);
                    job = session.GetFaxJob(jobId);
                }
                catch (Exception ex)
                {
                    AppLog.WriteLine(ex, MODNAME, "", Error, Silent);
                }

                if (job == null)
                {
                    AppLog.WriteLine("No matching job was found matching jobId: " + jobId, MODNAME, Error, Quiet);
                    // session may still be null here when the session lookup itself failed, so the
                    // entry also records the raw jobId.
                    var missingEntry = OsaJobLifecycleLog.Create("CANCEL", "MISSING", null, session, jobId);
                    missingEntry.ErrorCode = RESULT_NOT_FOUND;
                    missingEntry.Detail = "No job matched the jobId, so there was nothing to cancel.";
                    OsaJobLifecycleLog.WriteFailure(missingEntry, LogSeverity.Warning);
                    return Result(RESULT_NOT_FOUND);
                }

                // TryCancel decides whether the job's current state allows cancelling. A refused
                // cancel is only logged as a warning and gets no lifecycle entry.
                if (job.TryCancel(session, "The user canceled the job from the status screen."))
                {
                    AppLog.WriteLine("Set JobStatus to Canceled for job with matching jobId: " + jobId, MODNAME, Info, Everything);
                    OsaJobLifecycleLog.Write("CANCEL", "ACCEPTED", job, session);
                    return Result(RESULT_CANCELED);
                }
                else
                {
                    AppLog.WriteLine($"The job could not be canceled. Jobid: {jobId} Status: {job.JobStatus}",
                        MODNAME, Warning, Quiet);
                }

                return Result(RESULT_NOT_CANCELLABLE);
            }
            finally
            {
                Trace.WriteLine("Cancel (Get): took " + (DateTime.Now - time).TotalMilliseconds.ToString("n1") + "ms. JobId: " + jobId);
            }
        }

        private IActionResult Result(string result)
        {
            return Content(result, "text/plain");
        }
    }
}
