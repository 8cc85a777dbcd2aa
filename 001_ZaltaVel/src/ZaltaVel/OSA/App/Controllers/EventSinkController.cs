/*
 * Receives notifications for a fax job by id over GET or POST and records a SCAN FILE_TRANSFERRED
 * entry in the job lifecycle log. Both actions run the same steps: log the call, find the session
 * and job through the cache, write the entry, then trace the elapsed time. The caller gets nothing
 * beyond the empty response of a void action, so a missing id or unknown job shows up only in the
 * application log.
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
    public class EventSinkController : ControllerBase
    {
        const string MODNAME = "EventSinkController";

        /// <summary>
        /// The routes allow /EventSink and /EventSink/{jobId}. A request without an id is logged as
        /// an error and ends at once.
        /// </summary>
        [HttpGet]
        public void Get(string? jobId = null)
        {
            var time = DateTime.Now;

            try
            {
                AppLog.WriteLine("EventSinkController Get() Called. Jobid: " + jobId, MODNAME, Info, Verbose);

                if (string.IsNullOrEmpty(jobId))
                {
                    AppLog.WriteLine("No jobId was provided.", MODNAME, Error, Quiet);
                    return;
                }

                OsaDeviceSession? session = null;
                OsaFaxJob? job = null;
                // A failed session or job lookup is logged and leaves job null, which is then
                // handled like an unknown job rather than failing the request.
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
                    return;
                }

                OsaJobLifecycleLog.Write("SCAN", "FILE_TRANSFERRED", job, session);
            }
            finally
            {
                Trace.WriteLine("EventSink (Get): took " + (DateTime.Now - time).TotalMilliseconds.ToString("n1") + "ms. JobId: " + jobId);
            }
        }

        /// <summary>
        /// Same handling as Get. The request body is not read; only the jobId bound from the
        /// request is used.
        /// </summary>
        [HttpPost]
        public void Post(string? jobId = null)
        {
            var time = DateTime.Now;

            try
            {
                AppLog.WriteLine("EventSinkController Post() Called. Jobid: " + jobId, MODNAME, Info, Verbose);

                if (string.IsNullOrEmpty(jobId))
                {
                    AppLog.WriteLine("No jobId was provided.", MODNAME, Error, Quiet);
                    return;
                }

                OsaDeviceSession? session = null;
                OsaFaxJob? job = null;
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
                    return;
                }

                // The entry is written only once a matching job has been found, so each
                // FILE_TRANSFERRED record written here refers to an existing job.
                OsaJobLifecycleLog.Write("SCAN", "FILE_TRANSFERRED", job, session);
            }
            finally
            {
                Trace.WriteLine("EventSink (Post): took " + (DateTime.Now - time).TotalMilliseconds.ToString("n1") + "ms. JobId: " + jobId);
            }
        }
    }
}
