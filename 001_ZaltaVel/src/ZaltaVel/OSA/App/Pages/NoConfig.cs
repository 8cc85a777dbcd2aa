/*
 * Renders a page that gives the MFP home URL, the OSA admin login URL and the device's resolution
 * stylesheet. The device is fetched from AppCache for the request, and the login URL is built from
 * the OSA base URL.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using WF.SDK.Common;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace ZaltaVel.OSA.App.Pages
{
   public class NoConfig : PageModel
   {
      private const string MODNAME = "NoConfig";
      public string MfpHomePage;
      public string OsaConfigUrl;
      public string Stylesheet;
      
      public void OnGet(string jobId = null, string mfpJobId = null)
      {
         var startTime = DateTime.Now;
         try
         {
            AppLog.WriteLine("NoConfig OnGet() Called. Jobid: " + jobId, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);

            var request = new OsaRequestInfo(HttpContext.Request);
            var device = AppCache.GetDevice(request, true);
            MfpHomePage = request.GetMfpHomeUrl();
            // Strips one trailing slash first, so a base ending in "/" does not produce a double
            // slash before Admin.
            OsaConfigUrl = new Regex("/$").Replace(request.GetOsaBaseUrl(), "") + "/Admin/Login/";
            Stylesheet = device.ResolutionCssFile;
         }
         finally
         {
            // Runs on every exit, including when the device lookup throws.
            System.Diagnostics.Trace.WriteLine("NoConfig (Get): took " + (DateTime.Now - startTime).TotalMilliseconds.ToString("n1") + "ms. JobId: " + jobId);
         }
      }
   }
}
