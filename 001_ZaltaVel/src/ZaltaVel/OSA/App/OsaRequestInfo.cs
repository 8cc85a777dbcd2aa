using System;
using System.Net;
using Microsoft.AspNetCore.Http;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// What the MFP's panel browser tells about itself on a request. It sends these headers on
    /// every request of a panel session, so later pages such as /Main/{jobId} carry them too:
    /// X-MFP-DeviceId ("sn&lt;serial&gt;sharp &lt;model&gt;"), X-MFP-SessionId (its UI session
    /// id), X-MFP-PanelSize, X-MFP-OSAVersion, X-MFP-Alternative and, optionally,
    /// X-MFP-DeviceIp (else the caller's address). The values are copied when it is built, so
    /// it can outlive the request.
    /// </summary>
    public class OsaRequestInfo
    {
        public const string HEADER_DEVICE_ID = "X-MFP-DeviceId";
        public const string HEADER_SESSION_ID = "X-MFP-SessionId";
        public const string HEADER_PANEL_SIZE = "X-MFP-PanelSize";
        public const string HEADER_OSA_VERSION = "X-MFP-OSAVersion";
        public const string HEADER_ALTERNATIVE = "X-MFP-Alternative";
        public const string HEADER_DEVICE_IP = "X-MFP-DeviceIp";

        public const string DEFAULT_CSS_FILE = "/css/osa.css";

        /// <summary>Path of the MFP's scan web service under GetMfpBaseUrl().</summary>
        public const string MFP_SCAN_SERVICE = "mfpscan";

        public string DeviceId { get; } = "";
        public string UiSessionId { get; } = "";
        public string PanelSize { get; } = "";
        public string OSAVersion { get; } = "";
        public string Alternative { get; } = "";
        public string DeviceIp { get; } = "";

        private readonly string _osaBaseUrl;

        public OsaRequestInfo(HttpRequest request)
        {
            DeviceId = Header(request, HEADER_DEVICE_ID);
            UiSessionId = Header(request, HEADER_SESSION_ID);
            PanelSize = Header(request, HEADER_PANEL_SIZE);
            OSAVersion = Header(request, HEADER_OSA_VERSION);
            Alternative = Header(request, HEADER_ALTERNATIVE);

            DeviceIp = Header(request, HEADER_DEVICE_IP);
            if (DeviceIp.Length == 0)
            {
                IPAddress remote = request.HttpContext?.Connection?.RemoteIpAddress;
                if (remote != null && remote.IsIPv4MappedToIPv6) remote = remote.MapToIPv4();
                DeviceIp = remote?.ToString() ?? "";
            }

            _osaBaseUrl = $"{request.Scheme}://{request.Host}{request.PathBase}/";
        }

        private static string Header(HttpRequest request, string name)
        {
            string value = request.Headers[name];
            return value?.Trim() ?? "";
        }

        /// <summary>A device id and a UI session id are both present.</summary>
        public bool IsMfp => DeviceId.Length > 0 && UiSessionId.Length > 0;

        /// <summary>The UI session id, left-padded with '0' to the 16 characters the AES key needs.</summary>
        public string GetUiSessionId() => UiSessionId.PadLeft(16, '0');

        /// <summary>The vendor key encrypted with this session's key (the MFP API's vkey).</summary>
        public string Key => AppCache.GetAes(this, AppCache.VendorKey);

        /// <summary>The stylesheet for the panel size; one file serves every size.</summary>
        public string ResolutionCssFile() => DEFAULT_CSS_FILE;

        /// <summary>"http://&lt;device ip&gt;/", with a trailing slash.</summary>
        public string GetMfpBaseUrl()
        {
            var host = DeviceIp.Contains(':') ? "[" + DeviceIp + "]" : DeviceIp;
            return "http://" + host + "/";
        }

        /// <summary>The MFP's scan service, without a trailing slash.</summary>
        public string GetMfpUrl() => GetMfpBaseUrl() + MFP_SCAN_SERVICE;

        /// <summary>The MFP's own home page, where the panel goes when the user leaves the app.</summary>
        public string GetMfpHomeUrl() => GetMfpBaseUrl();

        /// <summary>This app's base URL as the request reached it, with a trailing slash.</summary>
        public string GetOsaBaseUrl() => _osaBaseUrl;
    }
}
