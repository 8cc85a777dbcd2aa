// Stand-in for the PrireNia cloud fax client SDK's bulk loader: reads the local data folder.
using System.Diagnostics;
using System.Linq;
using WF.SDK.Api;
using WF.SDK.Mgt.Models;
using WF.SDK.Models;

namespace WF.SDK.Mgt
{
    /// <summary>
    /// Loads every product and login of the account in the constructor. It needs an Admin (or
    /// higher) account ACL. On failure Data holds empty lists and LoadErr says why.
    /// </summary>
    public class BulkLoader
    {
        public bool LoadSuccess { get; private set; }
        public string LoadErr { get; private set; } = "";
        public string LoadInfo { get; private set; } = "";
        public double LoadTimeSecs { get; private set; }
        public BulkLoadData Data { get; private set; } = new BulkLoadData();

        public BulkLoader(string user, string pass)
        {
            var sw = Stopwatch.StartNew();
            var result = ServiceStore.Call(FaxManagementInterface.RestUrlTemplate, user, pass, (store, data, login) =>
            {
                if (!ServiceStore.HasAccountAcl(data, login, UserRoleLevel.Admin))
                {
                    return ServiceStore.Fail<BulkLoadData>("Login " + login.UserName + " is not an administrator of the account.");
                }

                return new ApiResult<BulkLoadData>(true, "", new BulkLoadData()
                {
                    Products = data.Products.ToList(),
                    Logins = data.Logins.Where(i => i != null).Select(i => i.ToLoginInfo()).ToList(),
                });
            });
            sw.Stop();

            LoadTimeSecs = sw.Elapsed.TotalSeconds;
            LoadSuccess = result.Success;
            if (result.Success)
            {
                Data = result.Result;
                LoadInfo = "Products: " + Data.Products.Count + ", Logins: " + Data.Logins.Count;
            }
            else
            {
                LoadErr = result.ErrorString;
            }
        }
    }
}
