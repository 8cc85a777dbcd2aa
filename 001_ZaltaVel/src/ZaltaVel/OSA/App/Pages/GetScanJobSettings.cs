/*
 * Builds the scan settings page the MFP uses for a job. OnGet finds the session from the job id
 * and redirects to Entrypoint or Main when the session or job is missing. It then fixes the upload
 * extension to pdf, calls TryBeginScan, and fills the job's MfpJobSettings with the format,
 * request scheme, upload file name, event URL and upload URL. The duplex flags tell the view which
 * duplex settings to emit, and a SETTINGS_SENT lifecycle entry is logged.
 */
using System;
using WF.SDK.Common;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.Web;
using System.Diagnostics;

namespace ZaltaVel.OSA.App.Pages
{
   public class GetScanJobSettings : PageModel
   {
      private const string MODNAME = "GetScanJobSettings";

      private const string FILE_EXTENSION = "pdf";

      public MfpJobSettings Settings;
      public bool SpecifyDuplexMode;
      public bool SpecifyDuplexDirection;


      public IActionResult OnGet(string jobId = null)
      {
         var startTime = DateTime.Now;
         try
         {
            AppLog.WriteLine("GetScanJobSettings Get() Called. Jobid: " + jobId, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);

            HttpRequest request = HttpContext.Request;

            OsaDeviceSession session = null;
            OsaFaxJob job = null;

            // The session is located through the job id alone, not from the request.
            session = AppCache.GetSessionByJobId(jobId);
            if (session == null)
            {
               return RedirectToPage("Entrypoint");
            }

            job = session.GetFaxJob(jobId);
            if (job == null)
            {
               return RedirectToPage("Main");
            }

            // This must run before UploadFileName is read below, so the file name carries the pdf
            // extension.
            job.EnsureUploadFileExtension(FILE_EXTENSION);
            job.TryBeginScan(session);

            if (job.JobSettings == null)
            {
               // Existing settings are reused, so any duplex values already on the job survive.
               // Only the fields below are overwritten.
               job.JobSettings = new MfpJobSettings();
            }
            Settings = job.JobSettings;
            Settings.FileFormat = FILE_EXTENSION;
            // The MFP is told to use the same scheme as the request that asked for the settings.
            Settings.Protocol = request.IsHttps ? "https" : "http";
            Settings.UploadFileName = job.UploadFileName;
            Settings.EventUrl = session.OsaEventSinkUrl(job.JobId);
            Settings.FileUploadUrl = session.OsaFileUploadUrl(job.JobId);

            // Direction is emitted only together with a mode. For example, a mode with an empty
            // direction gives true and false.
            SpecifyDuplexMode = !string.IsNullOrEmpty(Settings.DuplexMode);
            SpecifyDuplexDirection = SpecifyDuplexMode && !string.IsNullOrEmpty(Settings.DuplexDirection);

            var lifecycleEntry = OsaJobLifecycleLog.Create("SCAN", "SETTINGS_SENT", job, session);
            // A job with no number list records a recipient count of 0.
            lifecycleEntry.RecipientCount = job.FaxNumbers?.Count ?? 0;
            lifecycleEntry.Add("fileFormat", FILE_EXTENSION);
            lifecycleEntry.Add("duplex", SpecifyDuplexMode ? Settings.DuplexMode : "none");
            OsaJobLifecycleLog.Write(lifecycleEntry, LogSeverity.Info, LogVerbocity.Verbose);

            return Page();
         }
         finally
         {
            System.Diagnostics.Trace.WriteLine("GetScanJobSettings (Get): took " + (DateTime.Now - startTime).TotalMilliseconds.ToString("n1") + "ms. JobId: " + jobId);
         }
      }
   }
}
