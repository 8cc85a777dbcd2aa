/*
 * Gates every MFP page request through HandleMfpAuth, which either obtains a session from the
 * request or looks up an existing one by its UI session id. It then checks, in order, that the
 * caller is an MFP, that the API is authenticated and licensed, that the device is allowed, and
 * that the fax-sending configuration is complete. Each failed check returns a redirect, while
 * success returns null after filling Stylesheet and MfpHomePage. The Session field is shared
 * state: HandleMfpAuth sets it and CreateMfpLogInfoString reads it to describe the device in
 * warnings that RedirectError logs.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.Collections.Generic;
using WF.SDK.Common;

namespace ZaltaVel.OSA.App.Pages
{
    public abstract class BaseOsaPageModel : PageModel
    {

		public string Stylesheet;
		public string MfpHomePage;
		public OsaDeviceSession Session;

        /// <summary>
        /// Defaults to the runtime type's full name, so warnings from RedirectError name the
        /// derived page rather than this base class.
        /// </summary>
        public virtual string MODNAME => GetType().FullName;

        protected const string DEFAULT_NO_MFP_INFO_MESSAGE = "(No Info about MFP available)";

        protected string CreateMfpLogInfoString()
        {
            if (Session == null)
            {
                return DEFAULT_NO_MFP_INFO_MESSAGE;
            }

            string ip = Session.OsaDevice?.IpAddress;

            if (string.IsNullOrEmpty(ip))
            {
                ip = Session.CurrentRequest?.DeviceIp;
            }

            string id = Session.CurrentRequest?.DeviceId;

            if (string.IsNullOrEmpty(ip) == false)
            {
                ip = "ip: " + ip;
            }

            if (string.IsNullOrEmpty(id) == false)
            {
                id = "serial #: " + id;
            }

            string ret = ip;

            if (string.IsNullOrEmpty(ret))
            {
                ret = id;
            }
            else if (string.IsNullOrEmpty(id) == false)
            {
                ret += ", " + id;
            }

            if (string.IsNullOrEmpty(ret))
            {
                return DEFAULT_NO_MFP_INFO_MESSAGE;
            }

            return "(" + ret + ")";
        }

        /// <summary>
        /// Only errorId travels in the redirect. The log message, defaulting to the error's
        /// Description, goes to the log alone.
        /// </summary>
        protected RedirectToPageResult RedirectError(OsaError error, string logMessage = null)
        {
            if (logMessage == null)
            {
                logMessage = error.Description;
            }

            AppLog.WriteWarn("Redirecting Mfp to error page: " + logMessage, MODNAME);

            return RedirectToPage("Error", new { errorId = error.ErrId });
        }

        /// <summary>
        /// A true argument takes the session straight from the request. A false argument parses the
        /// request and requires an existing session matching its UiSessionId.
        /// </summary>
        protected IActionResult HandleMfpAuth(bool createNewSession)
        {
            HttpRequest request = HttpContext.Request;

            if (createNewSession)
            {
                Session = AppCache.GetSession(request);

                if (!Session.CurrentRequest.IsMfp)
                {
                    // The other checks will then be validly executed in the next round trip.
                    return RedirectToPage("/NotMfp");
                }
            }
            else
            {
                var current = new OsaRequestInfo(request);

                if (!current.IsMfp)
                {
                    AppLog.WriteLine( "Redirecting Request to /NotMfp", LogSeverity.Info, LogVerbocity.Verbose );

                    return RedirectToPage("/NotMfp");
                }

                Session = AppCache.GetSessionBySessionId( current.UiSessionId );

                // An id that AppCache cannot resolve sends the device back to Entrypoint to begin
                // again.
                if ( Session == null )
                {
                    AppLog.WriteLine( "Redirecting Request to EntryPoint because session was invalid: " + current.UiSessionId, LogSeverity.Info, LogVerbocity.Verbose );
                    return RedirectToPage( "Entrypoint" );
                }
            }

            // Auth is checked before licensing and device checks, so an unauthenticated API always
            // ends at NoConfig.
            if (AppApi.Auth == false)
            {
                AppLog.WriteLine("Redirecting Request to /NoConfig because AppApi.Auth was false.", LogSeverity.Info, LogVerbocity.Verbose);

                return RedirectToPage("/NoConfig");
            }

            if (AppApi.Licensed == false)
            {
                var error = AppCache.AddOsaError("CONFIG ERROR", "Your PrireNia account is not licensed for this app. Contact the administrator.");
                return RedirectError(error, "This PrireNia account is not licensed for this app.");
            }

            if (!Session.IsMfpAllowed())
            {
                var error = AppCache.AddOsaError("CONFIG ERROR", "This device is not in the configured list of allowable MFP devices. Contact the administrator.");
                    return RedirectError(error, "This MFP " + CreateMfpLogInfoString() + " is not an allowed MFP.");
            }

            // These are set before the configuration check, so they are filled even when that
            // check redirects.
            Stylesheet = Session.OsaDevice.ResolutionCssFile;
            MfpHomePage = Session.CurrentRequest.GetMfpHomeUrl();

            if (!Session.HasAllRequiredConfigurationToSendFax ( true, out OsaDeviceSession.RequiredConfigurationInfoStatus status ))
            {
                string productError = "";

                // Product is nullable, and GetValueOrDefault(true) treats an unknown lookup result
                // as found. Only an explicit false reports a missing product, while a missing
                // default id reports that none is assigned.
                if ( status.HasDefaultProductId && !status.Product.GetValueOrDefault( true) )
                {
                    productError = string.Format("A product could not be found for the product ID ({0}).", status.ProductId);
                }
                else if ( !status.HasDefaultProductId )
                {
                    productError = "There is no product assigned.";
                }

                string userError = "";

                if (status.HasDefaultUserId && !status.User.GetValueOrDefault(true) )
                {
                    userError = string.Format("A user could not be found for the user ID ({0}).", status.UserId);
                }
                else if (!status.HasDefaultUserId)
                {
                    userError = "There is no user assigned.";
                }

                // Both messages are joined with one space, and a leading space is added so the
                // text follows "configured." in the log. For example, with nothing assigned it
                // becomes " There is no product assigned. There is no user assigned."
                string errors = productError;

                if (!string.IsNullOrEmpty(userError))
                {
                    if ( !string.IsNullOrEmpty( errors ) )
                    {
                        errors = errors + " " + userError;
                    }
                    else
                    {
                        errors = userError;
                    }
                }

                if (!string.IsNullOrEmpty(errors))
                {
                    errors = " " + errors;
                }

                string logMessage = "This MFP " + CreateMfpLogInfoString() + " is not correctly configured." + errors;

                // The device sees only this generic text through the errorId, while the detailed
                // logMessage goes only to the log.
                var error = AppCache.AddOsaError("CONFIG ERROR", "This device is not configured correctly. Contact the administrator.");
                return RedirectError(error, logMessage);
            }

            // Null tells the derived page that every check passed and it should continue
            // rendering.
            return null;
        }
    }
}
