// Stand-in for the PrireNia cloud fax client SDK: what BulkLoader loads.
using System.Collections.Generic;
using WF.SDK.Models;

namespace WF.SDK.Mgt.Models
{
    public class BulkLoadData
    {
        public List<Product> Products { get; set; } = new List<Product>();
        public List<LoginInfo> Logins { get; set; } = new List<LoginInfo>();
    }
}
