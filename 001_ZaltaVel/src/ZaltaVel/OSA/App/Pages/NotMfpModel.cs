/*
 * Renders the page for clients that are not MFPs (ErrorModel redirects them here), logging the
 * call and tracing how long it took.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using WF.SDK.Common;
using System.Diagnostics;

namespace ZaltaVel.OSA.App.Pages
{
   public class NotMfpModel : PageModel
   {
      public const string MODNAME = "NotMfpModel";

      public void OnGet()
      {
         var startTime = DateTime.Now;
         try
         {
            AppLog.WriteLine("NotMfpModel OnGet() Called.", MODNAME, LogSeverity.Info, LogVerbocity.Verbose);
         }
         finally
         {
            System.Diagnostics.Trace.WriteLine("NotMfp (Get): took " + (DateTime.Now - startTime).TotalMilliseconds.ToString("n1") + "ms.");
         }
      }
   }
}
