/*
 * Reads the jobId query parameter from incoming requests and appends it to outgoing URLs. AddJobId
 * parses any existing query to decide whether to join with "?" or "&".
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Specialized;
using System.Web;

namespace ZaltaVel.OSA.App
{
    public static class QueryStringHelper
    {
        public const string JOB_ID_QUERY_STRING_KEY = "jobId";
        public static bool HasJobId(HttpRequest request)
        {
            return request.Query.ContainsKey(JOB_ID_QUERY_STRING_KEY);
        }

        public static string GetJobId(HttpRequest request)
        {
            // Returns the first value when the key is repeated, and "" when it is absent.
            if (request.Query.TryGetValue(JOB_ID_QUERY_STRING_KEY, out StringValues ret) && ret.Count > 0)
            {
                return ret[0];
            }

            return "";
        }

        public static string AddJobId(string url, string jobId)
        {
            int queryStart = url.IndexOf('?');
            // For example, "page?x=1" becomes "page?x=1&jobId=5", while "page" becomes
            // "page?jobId=5".
            NameValueCollection qscoll = HttpUtility.ParseQueryString(queryStart >= 0 ? url.Substring(queryStart) : string.Empty);

            if (qscoll == null || qscoll.Count == 0)
            {
                return url + "?" + JOB_ID_QUERY_STRING_KEY + "=" + jobId; 
            }
            else
            {
                return url + "&" + JOB_ID_QUERY_STRING_KEY + "=" + jobId;
            }
        }
    }
}
