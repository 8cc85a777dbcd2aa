/*
 * Drives the job status page. OnGet requires MFP authorisation and finds the job in the session.
 * When the request carries a new MFP job id, OnGet stores it on the job and logs the link. It
 * calls TryBeginScan, then builds MFP status and cancel URLs with their callback names, plus the
 * OSA cancel and status URLs for the page script. The static strings give the texts the view shows
 * for each polling stage and for a cancel that fails.
 */
using System;
using WF.SDK.Common;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace ZaltaVel.OSA.App.Pages
{
   public class JobStatusModel : BaseOsaPageModel
   {
      private const string MODNAME = "JobStatusModel";

      public string OsaMainScreenUrl;
      public string MfpJobStatusUrl;
      public string MfpCancelJobUrl;
      public string OsaCancelJobUrl;
      public string OsaJobStatusUrl;
      public OsaFaxJob Job;

      /// <summary>
      /// Callback names embedded in the MFP status and cancel URLs.
      /// </summary>
      public string CancelJobStatusCallback = "CancelJobStatusCallback";
      public string GetJobStatusCallback = "GetJobStatusCallback";

      // jobStage polling values from scan-progress
      public static string DetailStarted = JobStatus.SCAN_STARTED.ToDisplayDesc();
      public static string DetailQueued = JobStatus.FAX_STARTED.ToDisplayDesc();
      public static string DetailFinished = JobStatus.JOB_COMPLETED.ToDisplayDesc();
      public static string DetailCanceled = JobStatus.JOB_CANCELED.ToDisplayDesc();   // The app thinks it's canceled, but it may not be if we are polling for status
      public static string DetailError = JobStatus.JOB_FAILED.ToDisplayDesc();

      // Canceled text display
      public static string StatusCanceled = JobStatus.JOB_CANCELED.ToDisplayName();
      /// <summary>
      /// Shown in place of the canceled status when the MFP could not cancel the job.
      /// </summary>
      public static string StatusFailedToCancel = "Cancel Failed";
      public static string DetailFailedToCancel = "The fax was already submitted, so it could not be canceled.";

      public static string CancelResultCanceled = "CANCELED";  // MFP CancelJob "JobStatus"
      public static int FailedCancelHoldMs = 5000;             // Resume polling and show the status screen, if the cancel fails, after showing the failure message for n seconds

      public IActionResult OnGet(string jobId = null, string mfpJobId = null)
      {
         var startTime = DateTime.Now;
         try
         {
            AppLog.WriteLine("JobStatusModel OnGet() Called. Jobid: " + jobId, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);
            // With false, an unauthorised request is redirected instead of being rendered.
            IActionResult handleAuthResult = HandleMfpAuth(false);
            if (handleAuthResult != null)
            {
               return handleAuthResult;  // start a new initialization thread before loading the Entry Page
            }

            Job = Session.GetFaxJob(jobId);
            if (Job == null)
            {
               return RedirectToPage("Main");
            }

            // The id is overwritten and logged only when supplied and different, so reloading with
            // the same id adds no duplicate lifecycle entry.
            if (!string.IsNullOrEmpty(mfpJobId) && Job.MfpJobId != mfpJobId)
            {
               Job.MfpJobId = mfpJobId;
               OsaJobLifecycleLog.Write("SCAN", "MFP_JOB_LINKED", Job, Session);
            }
            Job.TryBeginScan(Session);

            // Both MFP URLs use the mfpJobId query value exactly as passed to this request.
            MfpJobStatusUrl = Session.MfpGetJobStatusUrl(GetJobStatusCallback, mfpJobId);
            MfpCancelJobUrl = Session.MfpCancelJobUrl(CancelJobStatusCallback, mfpJobId);
            OsaMainScreenUrl = "/Main";
            // The OSA URLs are keyed by the app's own job id, not the MFP's.
            OsaCancelJobUrl = Session.OsaCancelJobUrl(jobId);
            OsaJobStatusUrl = Session.OsaStatusUrl(jobId);

            return Page();
         }
         finally
         {
            System.Diagnostics.Trace.WriteLine("JobStatus (Get): took " + (DateTime.Now - startTime).TotalMilliseconds.ToString("n1") + "ms. JobId: " + jobId);
         }
      }

      public JobStatusModel() : base() { }
   }
}
