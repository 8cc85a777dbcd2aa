/*
 * Holds the state of one OSA session on one device: the device looked up from the cache, the
 * current request, and the fax jobs created during the session. Its lookups take a per-device
 * MfpConfig value first and fall back to AppConfig.AdminConfig defaults, and callers use them to
 * decide whether the device may be used and whether a fax can be sent. Its URL builders join
 * CurrentRequest's MFP or OSA base URL with the JSONP callback name, the request Key and a job id.
 * CurrentRequest must therefore be assigned before any builder is called, because the constructor
 * does not set it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZaltaVel.OSA.Infrastructure;
using WF.SDK.Common;
using WF.SDK.Models;

namespace ZaltaVel.OSA.App
{
    public class OsaDeviceSession
    {
        public OsaDevice  OsaDevice   { get; set; }                   // The OSA device associated with the current session.
        public OsaRequestInfo CurrentRequest { get; set; }
        /// <summary>
        /// Set when the object is created, so it marks when the session began in UTC.
        /// </summary>
        public DateTime   SessionStartUTC { get; set; } = DateTime.UtcNow;
        public string     UiSessionId { get; set; } = "";
        /// <summary>
        /// Jobs are added through the list itself, because only the reference is read-only.
        /// GetFaxJob searches this list.
        /// </summary>
        public List<OsaFaxJob> FaxJobs { get; private set; } = new List<OsaFaxJob>();
        //
        //========================================================================================================================
        //
        public OsaDeviceSession(OsaRequestInfo req)
        {
            // Any exception from the cache lookup is swallowed, so OsaDevice stays null. The
            // per-device lookups below then return null or false instead of throwing.
            try { OsaDevice = AppCache.GetDevice(req, true);  }
            catch { }
            UiSessionId = req.UiSessionId;
        }
        //
        //========================================================================================================================
        //
        public Guid? GetAssignedProductId()
        {
            // With no device, the result is null even when an admin default product is configured.
            if (OsaDevice == null) return null;
            var mfpConfig = OsaDevice.MfpConfig;
            // A Guid.Empty device value counts as unset. For example, a device default of Empty
            // with an admin default of P returns P.
            if (mfpConfig != null && mfpConfig.DefaultProductId != Guid.Empty) return mfpConfig.DefaultProductId;
            var adminDefault = AppConfig.AdminConfig.DefaultProdId;
            // Guid.Empty becomes null, so callers only have to test HasValue.
            return adminDefault == Guid.Empty ? (Guid?)null : adminDefault;
        }
        //
        //========================================================================================================================
        //
        public Guid? GetAssignedUserId()
        {
            // Follows the same device-then-admin order as GetAssignedProductId, applied to the
            // user id.
            if (OsaDevice == null) return null;
            var mfpConfig = OsaDevice.MfpConfig;
            if (mfpConfig != null && mfpConfig.DefaultUserId != Guid.Empty) return mfpConfig.DefaultUserId;
            var adminDefault = AppConfig.AdminConfig.DefaultUserId;
            return adminDefault == Guid.Empty ? (Guid?)null : adminDefault;
        }
        //
        //========================================================================================================================
        //
        public bool CanShowContactSearch()
        {
            // The admin flags are the starting values. Any device flag that is not null replaces
            // the matching admin flag.
            var showAcct= AppConfig.AdminConfig.DefaultShowAccountContacts;
            var showUser = AppConfig.AdminConfig.DefaultShowUserContacts;
            var showProd = AppConfig.AdminConfig.DefaultShowProductContacts;
            var mfpConfig = OsaDevice?.MfpConfig;
            if (mfpConfig != null) {
                // A device value of false overrides an admin true. For example, admin account=true
                // with device account=false, and the other flags false on both sides, gives false.
                showAcct = mfpConfig.ShowAccountContacts.GetValueOrDefault(showAcct);
                showUser = mfpConfig.ShowUserContacts.GetValueOrDefault(showUser);
                showProd = mfpConfig.ShowProductContacts.GetValueOrDefault(showProd);
            }
            // Any one visible contact source is enough to show the search.
            return showAcct || showProd || showUser;
        }
        //
        // True when the device has an effective product id and an effective user id.
        // Only when ensureEntitiesExist is true, each id is separately checked against the
        // AppApi products and logins so that both can be reported back.
        //
        public struct RequiredConfigurationInfoStatus {
            public Guid ProductId;
            public Guid UserId;
            public bool HasDefaultProductId => ProductId != Guid.Empty;
            public bool HasDefaultUserId => UserId != Guid.Empty;
            public bool? Product;
            public bool? User;
        };
        /// <summary>
        /// The ids resolve in the same order as GetAssignedProductId and GetAssignedUserId. Unlike
        /// them, this method also uses the admin defaults when OsaDevice is null.
        /// </summary>
        public bool HasAllRequiredConfigurationToSendFax(bool ensureEntitiesExist, out RequiredConfigurationInfoStatus info) {
            info          = new OsaDeviceSession.RequiredConfigurationInfoStatus();
            var mfpConfig = OsaDevice?.MfpConfig;
            // The null-coalescing check lets a missing device or config fall through to the admin
            // default.
            if ((mfpConfig?.DefaultProductId ?? Guid.Empty) != Guid.Empty) info.ProductId = mfpConfig.DefaultProductId;
            else                                        info.ProductId = AppConfig.AdminConfig.DefaultProdId;
            if ((mfpConfig?.DefaultUserId ?? Guid.Empty) != Guid.Empty) info.UserId = mfpConfig.DefaultUserId;
            else                                     info.UserId = AppConfig.AdminConfig.DefaultUserId;
            // The quick path only checks that both ids are non-empty, and it leaves info.Product
            // and info.User null.
            if(!ensureEntitiesExist) {
                return info.HasDefaultProductId && info.HasDefaultUserId;
            }
            // The ids are copied to locals because a lambda cannot capture an out parameter such
            // as info.
            var productId = info.ProductId;
            var userId    = info.UserId;
            // This is false when the id is empty, when the AppApi list is null, or when no entry
            // has the id, so the caller can tell which entity is missing.
            info.Product = info.HasDefaultProductId && AppApi.Products != null && AppApi.Products.Any(x => x.Id == productId);
            info.User    = info.HasDefaultUserId    && AppApi.Logins   != null && AppApi.Logins.Any(x => x.Id == userId);
            return info.Product.Value && info.User.Value;
        }
        //
        //========================================================================================================================
        //
        public bool IsMfpAllowed()
        {
            // When AllowAnyMfp is on, any device may be used regardless of its default configuration.
            if (AppConfig.AdminConfig.AllowAnyMfp) return true;
            // Without AllowAnyMfp, the device must have loaded from the cache and must carry its
            // own MfpConfig.
            if (OsaDevice   == null) return false;
            var  mfpConfig = OsaDevice.MfpConfig;
            if (mfpConfig  == null) return false;
            return true;
        }
        //
        //========================================================================================================================
        //
        public OsaFaxJob GetFaxJob(string jobId)
        {
            // Linear search. It returns null when no job matches and the first match if ids
            // repeat.
            return FaxJobs.FirstOrDefault(i => i.JobId == jobId);
        }
        //
        //========================================================================================================================
        //
        public string MfpGetDeviceSettingsURL(string callBack)
        {
            // This call uses the MFP base URL plus the "mfpcommon" path, while the other MFP calls
            // use GetMfpUrl plus a path that starts with a slash.
            return CurrentRequest.GetMfpBaseUrl() + "mfpcommon/GetDeviceSettings/v1?res=jsonp&callback=" + callBack + "&vkey=" + CurrentRequest.Key;
        }
        //
        //========================================================================================================================
        //
        public string MfpGetJobSettableElementsURL(string callBack)
        {
            return CurrentRequest.GetMfpUrl() + "/GetJobSettableElements/v1?res=jsonp&callback=" + callBack + "&vkey=" + CurrentRequest.Key;
        }
        //
        //========================================================================================================================
        //
        public string MfpExecuteJobURL(string callBack, string jobId)
        {
            // The regex removes one trailing slash so that joining "/GetScanJobSettings/" does not
            // produce "//". The whole URL is then URL-encoded so it can travel as the single
            // paramsurl query value.
            var jobParams = System.Web.HttpUtility.UrlEncode((new System.Text.RegularExpressions.Regex(@"/$")).Replace(CurrentRequest.GetOsaBaseUrl(), "") + "/GetScanJobSettings/" + jobId);
            return CurrentRequest.GetMfpUrl() + "/ExecuteJob/v1?res=jsonp&callback=" + callBack + "&vkey=" + CurrentRequest.Key + "&paramsurl=" + jobParams;
        }
        //
        //========================================================================================================================
        //
        public string MfpGetJobStatusUrl(string callBack, string jobId)
        {
            // The MFP job id is passed as jobid, so status and cancel calls both target the same
            // MFP-side job.
            return CurrentRequest.GetMfpUrl() + "/GetJobStatus/v1?res=jsonp&callback=" + callBack + "&vkey=" + CurrentRequest.Key + "&jobid=" + jobId;
        }
        //
        //========================================================================================================================
        //
        public string MfpCancelJobUrl(string callBack, string jobId)
        {
            return CurrentRequest.GetMfpUrl() + "/CancelJob/v1?res=jsonp&callback=" + callBack + "&vkey=" + CurrentRequest.Key + "&jobid=" + jobId;
        }
        //
        //========================================================================================================================
        //
        public string OsaFaxParamUrl(string jobId)
        {
            // A null or empty jobId gives the bare "/FaxParam" route with no trailing segment.
            return String.IsNullOrEmpty(jobId) ? "/FaxParam" : $"/FaxParam/{jobId}";
        }
        //
        //========================================================================================================================
        //
        public string OsaMainPageUrl(string jobId)
        {
            // These Osa*Url routes are relative paths, unlike the upload and event-sink URLs
            // below.
            return $"/Main/{jobId}";
        } 
        //
        //========================================================================================================================
        //
        public string OsaStatusPage(string jobId)
        {
            return $"/JobStatus/{jobId}";
        }
        //
        //========================================================================================================================
        //
        public string OsaStatusUrl(string jobId)
        {
            return $"/Status/{jobId}";
        }
        //
        //========================================================================================================================
        //
        public string OsaFileUploadUrl(string jobId)
        {
            // This is an absolute URL on the OSA base, with one trailing slash stripped first. For
            // example, a base ending in "/" would otherwise yield "//ScanFileUpload/j1".
            return (new System.Text.RegularExpressions.Regex(@"/$")).Replace(CurrentRequest.GetOsaBaseUrl(), "") + $"/ScanFileUpload/{jobId}";
        }
        //
        //========================================================================================================================
        //
        public string OsaEventSinkUrl(string jobId)
        {
            // Built the same way as OsaFileUploadUrl, but for the EventSink route.
            return (new System.Text.RegularExpressions.Regex(@"/$")).Replace(CurrentRequest.GetOsaBaseUrl(), "") + "/EventSink/" + jobId;
        }
        //
        //========================================================================================================================
        //
        public string OsaCancelJobUrl(string jobId)
        {
            return $"/Cancel/{jobId}";
        }
    }
}
