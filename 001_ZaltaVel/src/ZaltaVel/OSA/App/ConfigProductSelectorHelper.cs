using System.Linq;
using Newtonsoft.Json;
using WF.SDK.Models;

namespace ZaltaVel.OSA.App
{
    public static class ConfigProductSelectorHelper
    {
        /// <summary>
        /// {"products":[{"id":"&lt;guid&gt;","name":"&lt;product name&gt;","users":[{"id":"&lt;login guid&gt;","name":"&lt;UserName&gt;"}]}]}:
        /// each cached product with the cached logins that hold a Product ACL on it or an Account
        /// ACL. Read by the admin Defaults and MfpDevices pages.
        /// </summary>
        public static string GetProductObjectsJson()
        {
            var products = AppApi.Products;
            var logins = AppApi.Logins;

            var obj = new
            {
                products = products.Select(p => new
                {
                    id = p.Id,
                    name = p.Name,
                    users = logins
                        .Where(l => l.AclList != null && l.AclList.Any(a =>
                            a.ACLType == ACLType.Account || (a.ACLType == ACLType.Product && a.EntityId == p.Id)))
                        .Select(l => new { id = l.Id, name = l.UserName })
                        .ToList()
                }).ToList()
            };

            return JsonConvert.SerializeObject(obj);
        }
    }
}
