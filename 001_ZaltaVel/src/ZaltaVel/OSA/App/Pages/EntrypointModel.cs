/*
 * Runs the entry step of an MFP session. OnGet checks MFP authorisation. While the one-time
 * initialisation is still running, it renders the page with InitInProgress set; when not
 * authorised, it returns the auth result. Once authorised, it builds the device-settings and
 * job-settable-elements request URLs, tagged with callback names, for the page. The page posts the
 * job-settable-elements JSON back to OnPost. OnPost updates the device capabilities from that
 * JSON, reuses or creates an unstarted fax job, and redirects to Main with that job's id.
 * GetRequestTime is static, so the Get-to-Post timing measures from the most recent OnGet of any
 * session.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WF.SDK.Models;
using WF.SDK.Common;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.Diagnostics;

namespace ZaltaVel.OSA.App.Pages
{
   public class EntrypointModel : BaseOsaPageModel
   {
      /// <summary>
      /// Static and shared by every request and session. OnPost reads it only for trace timing.
      /// </summary>
      public static DateTime GetRequestTime;

      public string RequestGetDeviceSettingsURL;
      public string RequestGetJobSettableElementsURL;
      public string PostUrl;
      public bool InitInProgress;

      /// <summary>
      /// These names are embedded in the MFP request URLs built in OnGet.
      /// </summary>
      public static string GetDeviceSettingsCallback = "GetDeviceSettingsCallback";
      public static string GetJobSettableElementsCallback = "GetJobSettableElementsCallback";

      public override string MODNAME => "ZaltaVel.OSA.App.Pages.EntrypointModel";

      /// <summary>
      /// Sent by the page in place of the job-elements JSON. OnPost checks for it.
      /// </summary>
      private const string INITIALIZATION_IN_PROGRESS = "INIT_IN_PROGRESS";

      public EntrypointModel() { }
      public IActionResult OnGet()
      {
         DateTime startTime = DateTime.Now;
         AppLog.WriteLine(MODNAME + " OnGet() Called.", MODNAME, LogSeverity.Info, LogVerbocity.Verbose);

         InitInProgress = false;
         
         // A non-null result means the session is not ready to use.
         IActionResult handleAuthResult = HandleMfpAuth(true);
         if (handleAuthResult != null)
         {
            if (Program.IsInitInProgress())  // One-time Thread has not been completed yet
            {
               InitInProgress = true;
               return Page();  // just return the page
            }
            else
            {
               return handleAuthResult;  // start a new initialization thread before loading the Entry Page
            }
         }

         // From here on, the base class Session is available for the authorised device.
         AppLog.WriteLine("EntrypointModel.OnGet() called. Session: " + base.Session.UiSessionId + " Device: " + base.Session.OsaDevice.IpAddress, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);

         RequestGetDeviceSettingsURL = Session.MfpGetDeviceSettingsURL(GetDeviceSettingsCallback);
         RequestGetJobSettableElementsURL = Session.MfpGetJobSettableElementsURL(GetJobSettableElementsCallback);
         GetRequestTime = DateTime.Now;
         Trace.WriteLine("Entrypoint (Get): " + GetRequestTime.ToLongTimeString() + " -- took " + (DateTime.Now - startTime).TotalMilliseconds.ToString("n1") + "ms. Device Id: " + Session.OsaDevice.DeviceId);
         return Page();
      }

      public IActionResult OnPost()
      {
         DateTime startTime = DateTime.Now;
         AppLog.WriteLine(MODNAME + " OnPost() Called.", MODNAME, LogSeverity.Info, LogVerbocity.Verbose);

         string jsonKeyForJobElements = "JobSettableElements";
         string errorUrl = "/Error";

         HttpRequest request = HttpContext.Request;
         string jobId = QueryStringHelper.GetJobId(request);

         OsaDeviceSession session = AppCache.GetSession(request);
         AppLog.WriteLine("EntrypointModel.OnPost() called. Session: " + session.UiSessionId + " Device: " + session.OsaDevice.IpAddress, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);

         var formDict = HttpContext.Request.Form;


         // A post without the job-elements field cannot update capabilities, so it goes to the
         // error page.
         if (!formDict.ContainsKey(jsonKeyForJobElements))
         {
            return RedirectToPage(errorUrl);
         }

         string jobElements = (string)formDict[jsonKeyForJobElements];
         // This marker in place of the JSON means the post came before initialization finished.
         // Going back to the entry point restarts the flow instead of parsing it.
         if (jobElements == INITIALIZATION_IN_PROGRESS)
         {
            return RedirectToPage("/Entrypoint");
         }

         // Device capabilities come from the posted JSON. MainModel later reads double-sided
         // scanning support from them.
         session.OsaDevice.Capabilities.UpdateFromJson(jobElements);

         // Reuses the first job that has not started yet. A new job is appended only when every
         // job has started.
         OsaFaxJob job = session.FaxJobs.FirstOrDefault(job => job.NotStarted);
         if (job == null)
         {
            job = new OsaFaxJob();
            session.FaxJobs.Add(job);
         }

         // Measured against the shared static GetRequestTime, so it can include time from another
         // session's OnGet.
         var getPostTime = (startTime - GetRequestTime).TotalMilliseconds;
         Trace.WriteLine("Entrypoint From Get To Post Took " + getPostTime.ToString("n1") + "ms.");
         Trace.WriteLine("Entrypoint (Post) took " + (DateTime.Now - startTime).TotalMilliseconds.ToString("n1") + "ms.");

         return RedirectToPage("/Main", new { jobId = job.JobId });
      }
   }
}
