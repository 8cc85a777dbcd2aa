/*
 * Serves paged fax contact searches for an MFP session as JSON. Six GET routes differ only in
 * which of search, skip and limit appear in the URL. All of them call the four-argument Get,
 * defaulting to an empty search, skip 0 and limit 100. That Get checks the caller and session
 * through HandleAuth, builds search options in ExecuteSearch from admin defaults and per-device
 * settings, queries ContactCache and wraps the result in a ContactResponse. Errors come back in
 * the same JSON shape, with an ErrorMessage and TotalResults of -1.
 */
using ZaltaVel.OSA.App.Cache;
using ZaltaVel.OSA.App.Helpers;
using ZaltaVel.OSA.App.Helpers.App;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using WF.SDK.Common;
using WF.SDK.Models;
using static WF.SDK.Common.LogSeverity;
using static WF.SDK.Common.LogVerbocity;

namespace ZaltaVel.OSA.App.Controllers
{
    [Route("/[controller]")]
    [ApiController]
    public class ContactController : ControllerBase
    {
        /// <summary>
        /// The controller type name without its Controller suffix, i.e. Contact, matching the
        /// [controller] route token.
        /// </summary>
        internal static readonly string Name = typeof(ContactController).Name.Replace("Controller", "");
        public const int DEFAULT_RETURN_LIMIT = 100;

        public const string MODNAME = "ContactController";

        [HttpGet("{sessionId}")]
        public IActionResult Get(string sessionId) 
        {
            return Get(sessionId, "", 0, DEFAULT_RETURN_LIMIT);
        }

        [HttpGet("{sessionId}/{search}")]
        public IActionResult Get(string sessionId, string search)
        {
            return Get(sessionId, search, 0, DEFAULT_RETURN_LIMIT);
        }

        /// <summary>
        /// The int constraint stops a non-numeric segment from binding here, so such a segment can
        /// only match the search routes.
        /// </summary>
        [HttpGet("{sessionId}/{skip:int}")]
        public IActionResult Get(string sessionId, int skip) 
        {
            return Get(sessionId, "", skip, DEFAULT_RETURN_LIMIT);
        }

        [HttpGet("{sessionId}/{skip:int}/{limit:int}")]
        public IActionResult Get(string sessionId, int skip, int limit)
        {
            return Get(sessionId, "", skip, limit);
        }

        [HttpGet("{sessionId}/{search}/{skip:int}")]
        public IActionResult Get(string sessionId, string search, int skip)
        {
            return Get(sessionId, search, skip, DEFAULT_RETURN_LIMIT);
        }

        [HttpGet("{sessionId}/{search}/{skip:int}/{limit:int}")]
        public IActionResult Get(string sessionId, string search, int skip, int limit)
        {
            // A null search becomes empty, so both the quoting and the search itself receive a
            // string.
            if (search == null) search = "";

            var quotedSearch = '"' + search + '"';

            AppLog.WriteLine($"{MODNAME} Get({quotedSearch}, {skip}, {limit}) Called.", MODNAME, Info, Verbose);
            var time = DateTime.Now;
            var resultDescription = "n/a";

            try
            {
                var req = this.HttpContext.Request;
                var info = new OsaRequestInfo(req);
                // A non-null result from HandleAuth is the finished error response and ends the
                // request.
                var authResult = this.HandleAuth(info, sessionId, out OsaDeviceSession session);
                if (authResult != null)
                {
                    AppLog.WriteLine($"{MODNAME} Get({quotedSearch}, {skip}, {limit}) -- Failed HandleAuth.", MODNAME, Info, Verbose); 
                    resultDescription = "auth failed";
                    return authResult;
                } 
                ZaltaVel.OSA.App.Cache.ContactSearchResult? result = null;

                // A failing search is logged and leaves result null, which is answered with an
                // empty error message and no contacts.
                try
                {
                    result = this.ExecuteSearch(session, search, skip, limit);
                }
                catch (Exception ex)
                {
                    AppLog.WriteError("Failed to get Contacts for search: " + ex.ToString());
                }

                int contactCount = result?.Result?.Count ?? 0;
                int totalCount = result?.TotalContactsFound ?? 0;
                
                // For example, 25 contacts returned out of 130 found gives "25 / 130 results",
                // while exactly one returned out of three gives "1 / 3 result".
                resultDescription = contactCount.ToString() + " / " + totalCount.ToString() + " result" + (contactCount != 1 ? "s" : "");

                if (result == null) return this.GetResponse("");
                return this.GetResponse(new ContactResponse(result));
            }
            finally
            {
                Trace.WriteLine($"ContactController (Get: {quotedSearch}, {skip}, {limit}): ({resultDescription}) took " + (DateTime.Now - time).TotalMilliseconds.ToString("n1") + "ms.");
            }
        }

        /// <summary>
        /// Returns null when the request may proceed, otherwise the error response to send. The
        /// checks run in order: a request not from an MFP is rejected before any session lookup,
        /// then missing API configuration, then a missing or disallowed session. session is read
        /// from the cache before the configuration check, so it can be non-null even when an error
        /// is returned.
        /// </summary>
        private IActionResult? HandleAuth(OsaRequestInfo info, string sessionId, out OsaDeviceSession? session)
        {
            if (!info.IsMfp) 
            {
                session = null;
                return this.GetResponse("Unknown MFP");
            }

            session = AppCache.GetSessionBySessionId(sessionId);

            if (!AppApi.Auth) return this.GetResponse("Missing Configuration");

            if (session == null || !session.IsMfpAllowed()) 
                return this.GetResponse("Missing MFP Configuration");

            return null;
        }

        /// <summary>
        /// Each visibility flag starts from the admin default and is replaced only by a device
        /// setting that has a value. For example, if account contacts are on by default but the
        /// device sets ShowAccountContacts to false, Account is left out of the flags.
        /// </summary>
        public ZaltaVel.OSA.App.Cache.ContactSearchResult? ExecuteSearch(OsaDeviceSession session, string search, int skip, int limit)
        {
            var showAccountContacts = AppConfig.AdminConfig.DefaultShowAccountContacts;
            var showUserContacts = AppConfig.AdminConfig.DefaultShowUserContacts;
            var showProductContacts = AppConfig.AdminConfig.DefaultShowProductContacts;

            var mfpConfig = session.OsaDevice?.MfpConfig;
            if (mfpConfig != null)
            {
                showAccountContacts = mfpConfig.ShowAccountContacts ?? showAccountContacts;
                showUserContacts = mfpConfig.ShowUserContacts ?? showUserContacts;
                showProductContacts = mfpConfig.ShowProductContacts ?? showProductContacts;
            }

            var visibility = ContactVisibilityOptions.None;
            if (showAccountContacts) visibility |= ContactVisibilityOptions.Account;
            if (showProductContacts) visibility |= ContactVisibilityOptions.Product;
            if (showUserContacts) visibility |= ContactVisibilityOptions.User;

            // A session with no assigned user or product searches with Guid.Empty for that id.
            var userId = session.GetAssignedUserId() ?? Guid.Empty;
            var productId = session.GetAssignedProductId() ?? Guid.Empty;

            var options = new ContactSearchOptions(session.UiSessionId, userId, productId, search, skip, limit,
                visibility);

            return ContactCache.GetContacts(options);
        }

        private IActionResult GetResponse(string errorMessage)
        {
            return this.GetResponse(new ContactResponse(errorMessage));
        }

        private IActionResult GetResponse(ContactResponse response)
        {
            // Errors and results alike are sent as JSON content with a success status code, so
            // clients must read ErrorMessage rather than the HTTP status.
            var output = JsonConvert.SerializeObject(response);
            return Content(output, "application/json");
        }
    }

}
namespace ZaltaVel.OSA.App.Controllers
{
    [Serializable]
    public class ContactResponse
    {
        public string ErrorMessage;

        public ContactViewModel[] Contacts;

        public int TotalResults;

        public ContactResponse(ZaltaVel.OSA.App.Cache.ContactSearchResult result)
        {
            // A null result list becomes an empty array, so the JSON always has a Contacts array.
            this.Contacts = result.Result == null ? System.Array.Empty<ContactViewModel>() : result.Result.Select(x => new ContactViewModel() { Contact = x }).ToArray();
            this.TotalResults = result.TotalContactsFound;
            this.ErrorMessage = "";
        }

        public ContactResponse(IEnumerable<Contact> contacts)
        {
            this.Contacts = contacts.Select(x => new ContactViewModel() { Contact = x }).ToArray();
            this.ErrorMessage = "";
            this.TotalResults = this.Contacts.Length;
        }

        public ContactResponse(string errorMessage)
        {
            this.Contacts = System.Array.Empty<ContactViewModel>();
            this.ErrorMessage = errorMessage;
            this.TotalResults = -1;
        }
    }

    [Serializable]
    public class ContactViewModel
    {
        public string Name => this.Contact?.ToFullName() ?? "";
        public string Number => this.Contact?.FaxNumber ?? "";
        public string Company => this.Contact?.CompanyName ?? "";

        [JsonIgnore]
        public Contact? Contact;

        [JsonIgnore]
        public string Id => this.Contact?.Id.ToString() ?? "";
    }
}
