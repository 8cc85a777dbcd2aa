/*
 * Prepares the main fax page. OnGet requires MFP authorisation, then uses GetJob to pick a job
 * that has not started: the requested one if it is still unused, otherwise the first unused job,
 * otherwise a new one. It then applies defaults from the device's MFP config or from the admin
 * config. Finally it builds the callback, fax-parameter, status, error and search URLs, plus the
 * default fax parameters as JSON, for the page, and logs whether the job was CREATED or REUSED.
 */
using System;
using System.Linq;
using System.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Newtonsoft.Json;
using ZaltaVel.OSA.App.Controllers;
using WF.SDK.Common;
using WF.SDK.Models;
using System.Diagnostics;

namespace ZaltaVel.OSA.App.Pages
{
   public class MainModel : BaseOsaPageModel
   {
      public bool AllowTwoSidedScanning;

      private const string MODNAME = "MainModel";
      public string SearchUrl;
      public string FaxParamUrl;
      public string RequestExecuteJobUrl;
      public string StatusPageUrl;

      public OsaFaxJob Job;
      public string FaxParamsJson;

      public string FaxParamErrorUrl;

      public const string EXEC_JOB_CALLBACK = "ExecuteJobCallback";
      public const int FAXPARAM_TIMEOUT_MS = 15000;

      private const string FAXPARAM_ERROR_MESSAGE = "The fax could not be started. Please try again.";

      public IActionResult OnGet(string jobId = null)
      {
         DateTime startTime = DateTime.Now;
         
         AppLog.WriteLine("MainModel OnGet() Called. Jobid: " + jobId, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);
         
         IActionResult handleAuthResult = HandleMfpAuth(false);
         if (handleAuthResult != null)
         {
            return handleAuthResult;  // start a new initialization thread before loading the Entry Page
         }

         // For example, requesting job A after A has started makes GetJob return another job B, so
         // the flag is true and the lifecycle entry explains the swap.
         bool hadRequestedJobId = !string.IsNullOrEmpty(jobId);
         bool createdJob;
         var job = GetJob(jobId, out createdJob);
         bool replacedMissingOrUsedJobId = hadRequestedJobId && job.JobId != jobId;
         jobId = job.JobId;

         Job = job;
         // Devices whose capabilities are unknown get no two-sided option.
         AllowTwoSidedScanning = Session.OsaDevice?.Capabilities?.SupportsDoubleSidedScanning ?? false;
         FaxParamsJson = JsonConvert.SerializeObject(FaxParams.Default);

         RequestExecuteJobUrl = Session.MfpExecuteJobURL(EXEC_JOB_CALLBACK, Job.JobId);

         FaxParamUrl = Session.OsaFaxParamUrl(jobId);
         StatusPageUrl = Session.OsaStatusPage(jobId);

         // ErrorModel finds no cached error for this id, so it URL-decodes the id and shows the
         // message.
         FaxParamErrorUrl = "/Error/" + HttpUtility.UrlEncode(FAXPARAM_ERROR_MESSAGE);

         var lifecycleEntry = OsaJobLifecycleLog.Create("JOB", createdJob ? "CREATED" : "REUSED", job, Session);
         if (replacedMissingOrUsedJobId)
         {
            lifecycleEntry.Detail = "The requested job could not be used for a new send, so a different job was selected.";
         }
         OsaJobLifecycleLog.Write(lifecycleEntry, LogSeverity.Info, LogVerbocity.Verbose);

         SearchUrl = "/" + ContactController.Name + "/" + Session.UiSessionId + "/SEARCH/SKIP/LIMIT";

         var stopTimeTrace = "Main (Get): took " + (DateTime.Now - startTime).TotalMilliseconds.ToString("n1") + "ms.";
         Trace.WriteLine(stopTimeTrace);
         AppLog.WriteLine("MainModel OnGet() Trace: " + stopTimeTrace, MODNAME, LogSeverity.Info, LogVerbocity.Everything);

         return Page();
      }

      /// <summary>
      /// The requested job is used only while it is still unstarted. Otherwise the first unstarted
      /// job in the session is taken, and a new job is created only as a last resort.
      /// </summary>
      public OsaFaxJob GetJob(string jobId, out bool created)
      {
         created = false;
         OsaFaxJob job = null;
         if (string.IsNullOrEmpty(jobId))
         {
            job = Session.FaxJobs.FirstOrDefault(job => job.NotStarted);
         }
         else
         {
            job = Session.GetFaxJob(jobId);
         }

         if (job == null || !job.NotStarted)
         {
            job = Session.FaxJobs.FirstOrDefault(job => job.NotStarted);
         }

         if (job == null)
         {
            job = new OsaFaxJob();
            Session.FaxJobs.Add(job);
            created = true;
         }

         // Defaults are applied on every call, so a reused job's product, user, subject, cover
         // page, email and reference are overwritten each time the page loads.
         UpdateJobWithDefaults(job);

         return job;
      }

      private void UpdateJobWithDefaults(OsaFaxJob job)
      {
         // A device-specific config takes precedence. Without one, the admin text defaults apply
         // and the job's product and user are left as they were.
         var mfpConfig = Session.OsaDevice.MfpConfig;
         if (mfpConfig != null)
         {
            job.ProductId = mfpConfig.DefaultProductId;
            job.UserId = mfpConfig.DefaultUserId;
            job.Subject = mfpConfig.DefaultSubject;
            job.CoverPageFrom = mfpConfig.DefaultCoverPageFrom;
            job.FeedbackEmail = mfpConfig.EmailFeedback;
            job.Reference = mfpConfig.Reference;
         }
         else
         {
            job.Subject = AppConfig.AdminConfig.DefaultSubject;
            job.CoverPageFrom = AppConfig.AdminConfig.DefaultCoverPageFrom;
            job.FeedbackEmail = AppConfig.AdminConfig.DefaultEmail;
            job.Reference = AppConfig.DefaultReference;
         }

         // An empty product or user, whether from the device config or the job, falls back to the
         // admin default. For example, a device config with an empty DefaultProductId gives the
         // admin DefaultProdId.
         if (job.ProductId == Guid.Empty)
         {
            job.ProductId = AppConfig.AdminConfig.DefaultProdId;
         }

         if (job.UserId == Guid.Empty)
         {
            job.UserId = AppConfig.AdminConfig.DefaultUserId;
         }
      }
   }
}
