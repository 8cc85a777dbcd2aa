// Stand-in for the PrireNia cloud fax service's profile interface: cover pages from the local data folder.
using System;
using System.Linq;
using WF.SDK.Api;
using WF.SDK.Models;

namespace WF.SDK.Fax
{
    public static class ProfileInterface
    {
        public static string RestUrlTemplate { get; set; }

        public static ApiResult<FaxCoverPage> GetFaxCoverPage(string user, string pass, Guid coverPageId)
        {
            return ServiceStore.Call(RestUrlTemplate, user, pass, (store, data, login) =>
            {
                FaxCoverPage page = data.CoverPages.FirstOrDefault(i => i != null && i.Id == coverPageId);
                if (page == null)
                {
                    return ServiceStore.Fail<FaxCoverPage>("Cover page not found: " + coverPageId);
                }

                return new ApiResult<FaxCoverPage>(true, "", page);
            });
        }
    }
}
