/*
 * Renders the MFP error screen. OnGet sends non-MFP clients to NotMfp and looks errorId up in
 * AppCache. When no cached error matches, it shows the URL-decoded errorId itself as the
 * description, which lets callers such as MainModel pass a plain message in the URL. A header is
 * always supplied, the error is logged, and the MFP home and main-page links are set. The finally
 * block traces the elapsed time for every exit, including the redirect.
 */
using System;
using System.Web;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Newtonsoft.Json;
using WF.SDK.Common;
using System.Diagnostics;

namespace ZaltaVel.OSA.App.Pages
{
   public class ErrorModel : PageModel
   {
      public const string MODNAME = "ErrorModel";
      public string Stylesheet;
      public string MfpHomePage;
      public string OsaMainPage;

      public string ErrorHeader;
      public string ErrorTitle;
      public string ErrorDescription;

      public IActionResult OnGet(string errorId = null)
      {
         var startTime = DateTime.Now;
         try
         {
            AppLog.WriteLine("ErrorModel OnGet() Called.", MODNAME, LogSeverity.Info, LogVerbocity.Verbose);

            var reqInfo = new OsaRequestInfo(base.HttpContext.Request);
            if (!reqInfo.IsMfp)
            {
               return RedirectToPage("NotMfp");
            }
            Stylesheet = reqInfo.ResolutionCssFile();

            // A cached error supplies the title, description and header. Otherwise the errorId
            // text stands in as the description.
            var error = AppCache.GetErrorById(errorId);
            if (error == null)
            {
               ErrorTitle = "Error";
               if (string.IsNullOrEmpty(errorId))
               {
                  ErrorDescription = "An error has occurred.";
               }
               else
               {
                  // For example, an id that MainModel built with UrlEncode is decoded back to its
                  // original message here.
                  ErrorDescription = HttpUtility.UrlDecode(errorId);
               }
            }
            else
            {
               ErrorTitle = error.Status;
               ErrorDescription = error.Description;
               ErrorHeader = error.PageHeader;
            }

            if (string.IsNullOrEmpty(ErrorHeader))
            {
               ErrorHeader = " Error";  // have an empty first item for a nicer looking page
            }

            // Logged at Error severity with Silent verbosity.
            AppLog.WriteLine(ErrorTitle + ":  " + ErrorDescription, MODNAME, LogSeverity.Error, LogVerbocity.Silent);

            MfpHomePage = reqInfo.GetMfpHomeUrl();
            OsaMainPage = "/Main";

            return Page();
         }
         finally
         {
            // Runs on every exit path, including the NotMfp redirect.
            System.Diagnostics.Trace.WriteLine("Error (Get): took " + (DateTime.Now - startTime).TotalMilliseconds.ToString("n1") + "ms.");
         }
      }
   }
}
