// Stand-in for the PrireNia cloud fax service's fax interface: works on the local data folder.
using System;
using System.Collections.Generic;
using System.Linq;
using WF.SDK.Api;
using WF.SDK.Models;

namespace WF.SDK.Fax
{
    public static class FaxInterface
    {
        /// <summary>
        /// "&lt;ApiEndpoint&gt;/REST/{0}/json"; the ApiEndpoint names the data folder.
        /// </summary>
        public static string RestUrlTemplate { get; set; }

        /// <summary>
        /// Identifies the calling app; recorded with each sent fax.
        /// </summary>
        public static string AppSource { get; set; }

        public static ApiResult<bool> Authenticate(string user, string pass)
        {
            return ServiceStore.Call(RestUrlTemplate, user, pass,
                (store, data, login) => new ApiResult<bool>(true, "", true));
        }

        public static ApiResult<AccountInfo> GetAccountInfo(string user, string pass)
        {
            return ServiceStore.Call(RestUrlTemplate, user, pass,
                (store, data, login) => new ApiResult<AccountInfo>(true, "", new AccountInfo() { AccountId = data.Account.AccountId }));
        }

        public static ApiResult<LoginInfo> GetLoginInfo(string user, string pass)
        {
            return ServiceStore.Call(RestUrlTemplate, user, pass,
                (store, data, login) => new ApiResult<LoginInfo>(true, "", login.ToLoginInfo()));
        }

        /// <summary>
        /// Every contact the login may see: the account's Public ones, the Product ones of its
        /// products, and its own Private ones; an Admin (or SuperUser) account ACL sees every
        /// login's Private ones.
        /// </summary>
        public static ApiResult<List<Contact>> GetContactList(string user, string pass)
        {
            return ServiceStore.Call(RestUrlTemplate, user, pass, (store, data, login) =>
            {
                var productIds = new HashSet<Guid>(ServiceStore.ProductsOf(data, login).Select(i => i.Id));
                var ownerIds = ServiceStore.HasAccountAcl(data, login, UserRoleLevel.Admin)
                    ? new HashSet<Guid>(data.Logins.Where(i => i != null).Select(i => i.Id))
                    : new HashSet<Guid>() { login.Id };
                var contacts = data.Contacts.Where(i => i != null && i.OwnerId.HasValue
                    && ((i.Type == ContactVisibility.Public && i.OwnerId.Value == data.Account.AccountId)
                        || (i.Type == ContactVisibility.Product && productIds.Contains(i.OwnerId.Value))
                        || (i.Type == ContactVisibility.Private && ownerIds.Contains(i.OwnerId.Value))))
                    .ToList();
                return new ApiResult<List<Contact>>(true, "", contacts);
            });
        }

        /// <summary>
        /// Records the fax in the data folder's outbox and returns its new id in Result.
        /// </summary>
        public static ApiResult<string> SendFax(string user, string pass, Guid productId,
                                                List<string> faxNumbers, List<FileDetail> files,
                                                string csid, string ani, DateTime startDate,
                                                string faxQuality, string subject, string header,
                                                string reference, string feedbackEmail,
                                                Dictionary<string, string> idmData = null)
        {
            return ServiceStore.Call(RestUrlTemplate, user, pass, (store, data, login) =>
            {
                if (!data.Products.Any(i => i.Id == productId))
                {
                    return ServiceStore.Fail<string>("Product not found: " + productId);
                }
                if (!ServiceStore.ProductsOf(data, login).Any(i => i.Id == productId))
                {
                    return ServiceStore.Fail<string>("Login " + login.UserName + " has no access to product: " + productId);
                }
                if (faxNumbers == null || faxNumbers.Count == 0)
                {
                    return ServiceStore.Fail<string>("No fax numbers given.");
                }
                if (files == null || files.Count == 0)
                {
                    return ServiceStore.Fail<string>("No files given.");
                }

                var fax = new OutboxFax()
                {
                    AppSource = AppSource,
                    UserName = login.UserName,
                    ProductId = productId,
                    FaxNumbers = faxNumbers.ToList(),
                    Csid = csid,
                    Ani = ani,
                    StartDate = startDate,
                    FaxQuality = faxQuality,
                    Subject = subject,
                    Header = header,
                    Reference = reference,
                    FeedbackEmail = feedbackEmail,
                    IdmData = idmData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(idmData),
                };
                return new ApiResult<string>(true, "", store.AddToOutbox(fax, files));
            });
        }
    }
}
