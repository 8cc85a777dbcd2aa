// Stand-in for the PrireNia licence server (SetupInterface.LicenseCheck): it always refuses.
using System.Collections.Generic;
using System.Linq;
using WF.SDK.Api;
using WF.SDK.Models;

namespace WF.SDK.Mgt
{
    public static class SetupInterface
    {
        public static string RestUrlTemplate { get; set; }

        /// <summary>
        /// Checks the credentials, then reports every module as unlicensed.
        /// </summary>
        public static ApiResult<Dictionary<string, bool>> LicenseCheck(string user, string pass, string appName, List<string> modules)
        {
            return ServiceStore.Call(RestUrlTemplate, user, pass, (store, data, login) =>
                new ApiResult<Dictionary<string, bool>>(true, "",
                    (modules ?? new List<string>()).Distinct().ToDictionary(i => i, i => false)));
        }
    }
}
