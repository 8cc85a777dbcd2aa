/*
 * Keeps process-wide, in-memory lists of devices, device sessions and errors, all guarded by one
 * lock object, and builds a URL-encoded encrypted token from a session id. Each incoming request
 * is wrapped in OsaRequestInfo and matched to a session by UiSessionId. A missing session is
 * created with its device, reused by DeviceId when already cached, and one empty fax job. Lookups
 * return the first match or null. Nested calls take the same lock again, which Monitor allows on
 * one thread.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Web;

namespace ZaltaVel.OSA.App
{
    public static class AppCache
    {
        public static string VendorKey { get; } = "VENDOR_KEY_PLACEHOLDER";

        public static string VendorLic { get; } = @"<?xml version = '1.0' ?>
<License xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'>
  <VendorInfo>
    <Name>Sample Vendor, Inc</Name>
    <Phone>555-010-0100</Phone>
  </VendorInfo>
  <VendorKey>VENDOR_KEY_PLACEHOLDER</VendorKey>
</License>
";

        /// <summary>
        /// Single lock shared by the three lists below; every read and write of them goes through
        /// it because List&lt;T&gt; is not thread-safe.
        /// </summary>
        private static object syncRoot = new object();

        private static List<OsaDevice> OsaDevices = new List<OsaDevice>();

        private static List<OsaDeviceSession> OsaSessions = new List<OsaDeviceSession>(0);

        private static List<OsaError> OsaErrors = new List<OsaError>();

        public static OsaError GetErrorById(string errId)
        {
            // A null id returns null without taking the lock.
            if (errId == null) { return null; }

            lock (syncRoot)
            {
                return OsaErrors.FirstOrDefault(i => i.ErrId == errId);
            }
        }

        /// <summary>
        /// The error is built outside the lock and appended under it; the same instance is returned
        /// so the caller can pass it on.
        /// </summary>
        public static OsaError AddOsaError(string status, string desc, string pageHeader = "")
        {
            OsaError e = new OsaError();
            e.Status = status;
            e.Description = desc;
            e.PageHeader = pageHeader;

            lock (syncRoot)
            {
                OsaErrors.Add(e);
            }

            return e;
        }

        public static OsaDeviceSession GetSessionByJobId(string jobId)
        {
            if (jobId == null) { return null; }

            lock (syncRoot)
            {
                // A session matches when any of its fax jobs has the id, compared after
                // lower-casing both sides, so "AB12" finds a job stored as "ab12".
                return OsaSessions.FirstOrDefault(i => i.FaxJobs.Count(j => j.JobId.ToLower() == jobId.ToLower()) > 0);
            }
        }

        public static OsaDeviceSession GetSessionByMfpId(string mfpId)
        {
            lock (syncRoot)
            {
                // Unlike the job lookup, mfpId is not null-checked and is compared
                // case-sensitively.
                return OsaSessions.FirstOrDefault(i => i.OsaDevice.DeviceId == mfpId);
            }
        }

        public static OsaDeviceSession GetSessionBySessionId(string sessId)
        {
            return GetSession(sessId);
        }

        public static OsaDeviceSession GetSession(string sessId)
        {
            lock (syncRoot)
            {
                return OsaSessions.FirstOrDefault(i => i.UiSessionId == sessId);
            }
        }

        public static OsaDeviceSession GetSession(HttpRequest request)
        {
            lock (syncRoot)
            {
                //no id exists yet
                OsaRequestInfo info = new OsaRequestInfo(request);
                // Calls the string overload, which takes the same lock again; Monitor locks are
                // re-entrant, so this does not deadlock.
                OsaDeviceSession session = GetSession(info.UiSessionId);
                if (session == null)
                {

                    // A new session gets the device looked up or registered from the same request
                    // and exactly one new fax job before it is cached, so job lookups can find it.
                    session = new OsaDeviceSession(info);
                    session.OsaDevice = GetDevice(request);

                    //create session specific fax job details
                    session.FaxJobs.Add(new OsaFaxJob());

                    OsaSessions.Add(session);
                }

                // Set on new and existing sessions alike, so CurrentRequest reflects the latest
                // request for that session id.
                session.CurrentRequest = info;

                return session;
            }
        }

        public static OsaDeviceSession GetSession(OsaRequestInfo req)
        {
            lock (syncRoot)
            {
                //no id exists yet
                OsaDeviceSession session = GetSession(req.UiSessionId);
                if (session == null)
                {
                    // Same steps as the HttpRequest overload, but it starts from an already-built
                    // request info.
                    session = new OsaDeviceSession(req);

                    session.OsaDevice = GetDevice(req);

                    //create session specific fax job details
                    session.FaxJobs.Add(new OsaFaxJob());

                    OsaSessions.Add(session);
                }

                session.CurrentRequest = req;

                return session;
            }
        }

        public static OsaDevice GetDevice(OsaRequestInfo request, bool add = true)
        {
            lock (syncRoot)
            {
                // The device is built only to compute its DeviceId; if the cache already holds one
                // with that id, the cached instance is returned and this one is dropped.
                OsaDevice tempDevice = new OsaDevice(request);
                //look for pre-existing device req info
                OsaDevice osaDev = GetDevice(tempDevice.DeviceId);
                if (osaDev == null)
                {
                    osaDev = tempDevice;
                    // With add false, an unknown device is returned but not cached, so each such
                    // call yields a fresh instance.
                    if (add)
                    {
                        OsaDevices.Add(tempDevice);
                    }
                }

                return osaDev;
            }
        }

        private static OsaDevice GetDevice(HttpRequest request, bool add = true)
        {
            lock (syncRoot)
            {
                return GetDevice(new OsaRequestInfo(request), add);
            }
        }

        private static OsaDevice GetDevice(string deviceId)
        {
            lock (syncRoot)
            {
                return OsaDevices.FirstOrDefault(i => i.DeviceId == deviceId);
            }
        }

        internal static string GetAes(OsaRequestInfo req, string vKey)
        {
            string sessionId = req.GetUiSessionId();
            string b64Chars = string.Empty;

            // The key text is the last 16 characters of the UI session id; a session id shorter
            // than 16 characters makes Substring throw ArgumentOutOfRangeException.
            string key = sessionId.Substring(sessionId.Length - 16);
            byte[] kval = Encoding.UTF8.GetBytes(key);
            RijndaelManaged cipher = new RijndaelManaged();
            cipher.KeySize = 128;

            // Key and IV are both filled from the same bytes, sized to 16 bytes each at KeySize
            // 128; 16 ASCII characters give exactly 16 bytes, while multi-byte UTF-8 characters
            // make the array longer and it is truncated.
            cipher.Key = ResizeBytesArray(kval, cipher.Key.Length);
            cipher.IV = ResizeBytesArray(kval, cipher.IV.Length);

            byte[] plainText = Encoding.UTF8.GetBytes(vKey);
            using (MemoryStream cipherText = new MemoryStream())
            {
                ICryptoTransform encryptOp = cipher.CreateEncryptor();
                using (CryptoStream encryptionStream = new CryptoStream(cipherText, encryptOp, CryptoStreamMode.Write))
                {
                    encryptionStream.Write(plainText, 0, plainText.Length);
                    encryptionStream.FlushFinalBlock();

                    byte[] encrypted = cipherText.ToArray();
                    // Base64 output can contain '+', '/' and '=', so it is URL-encoded for use in
                    // a query string.
                    b64Chars = HttpUtility.UrlEncode(Convert.ToBase64String(encrypted));
                }
            }

            return b64Chars;
        }

        /// <summary>
        /// Copies bytes into a zero-filled array of newSize: a 10-byte input resized to 16 leaves
        /// the last 6 bytes zero, and a 20-byte input keeps only its first 16.
        /// </summary>
        private static byte[] ResizeBytesArray(byte[] bytes, int newSize)
        {
            byte[] newBytes = new byte[newSize];
            int len = bytes.Length <= newSize ? bytes.Length : newSize;

            for (int x = 0; x < len; x++)
            {
                newBytes[x] = bytes[x];
            }

            return newBytes;
        }

    }
}
