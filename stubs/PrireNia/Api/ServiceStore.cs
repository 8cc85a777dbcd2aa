// Stand-in for the PrireNia cloud fax service: the service's data, kept in a local folder.
//
// Data format. The folder is the configured ApiEndpoint, a file: URL (the part of each
// RestUrlTemplate before "/REST/"); a plain path also works. It holds:
//
//   service.json   one ServiceData object, read afresh on every call:
//     {
//       "Account":    { "AccountId": "<guid>" },
//       "Logins":     [ { "Id": "<guid>", "UserName": "admin@example.com", "Password": "plain text",
//                         "AclList": [ { "ACLType": "Account", "EntityId": "<account id>",
//                                        "UserRoleLevel": "SuperUser" } ] } ],
//       "Products":   [ { "Id": "<guid>", "Name": "...", "InboundNumber": "...", "OutboundCSID": "...",
//                         "OutboundANI": "...", "FaxHeader": "...", "DefaultCoverPageId": "<guid or empty>" } ],
//       "Contacts":   [ { "Id": "<guid>", "OwnerId": "<guid>", "Type": "Public", "FirstName": "...",
//                         "LastName": "...", "CompanyName": "...", "FaxNumber": "..." } ],
//       "CoverPages": [ { "Id": "<guid>", "Name": "...", "Body": "text with {To} {From} {Date} {Subject}
//                         {RecipientFaxNumber} {SenderFaxNumber}" } ]
//     }
//     Enums are written by name (numbers are read too): ACLType Account|Product, UserRoleLevel
//     User < Admin < SuperUser, contact Type Public (OwnerId = AccountId) | Product (OwnerId = a
//     product Id) | Private (OwnerId = a login Id). User names compare case-insensitively.
//
//   outbox/<fax id>/   made by SendFax: the files as sent, named "<n>_<Filename>" (n from 1, in
//     the order given), and fax.json (an OutboxFax), written last.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using WF.SDK.Models;

namespace WF.SDK.Api
{
    /// <summary>
    /// Everything service.json holds.
    /// </summary>
    public class ServiceData
    {
        public AccountInfo Account { get; set; }
        public List<LoginRecord> Logins { get; set; } = new List<LoginRecord>();
        public List<Product> Products { get; set; } = new List<Product>();
        public List<Contact> Contacts { get; set; } = new List<Contact>();
        public List<FaxCoverPage> CoverPages { get; set; } = new List<FaxCoverPage>();
    }

    /// <summary>
    /// A login as stored; callers get a LoginInfo without the password.
    /// </summary>
    public class LoginRecord : LoginInfo
    {
        public string Password { get; set; }

        public LoginInfo ToLoginInfo()
        {
            return new LoginInfo()
            {
                Id = Id,
                UserName = UserName,
                AclList = (AclList ?? new List<LoginACL>())
                    .Select(i => new LoginACL() { ACLType = i.ACLType, UserRoleLevel = i.UserRoleLevel, EntityId = i.EntityId })
                    .ToList(),
            };
        }
    }

    /// <summary>
    /// One sent fax, as outbox/&lt;Id&gt;/fax.json records it.
    /// </summary>
    public class OutboxFax
    {
        public string Id { get; set; }
        public DateTime CreatedUtc { get; set; }
        public string AppSource { get; set; }
        public string UserName { get; set; }
        public Guid ProductId { get; set; }
        public List<string> FaxNumbers { get; set; } = new List<string>();
        public string Csid { get; set; }
        public string Ani { get; set; }
        public DateTime StartDate { get; set; }
        public string FaxQuality { get; set; }
        public string Subject { get; set; }
        public string Header { get; set; }
        public string Reference { get; set; }
        public string FeedbackEmail { get; set; }
        public Dictionary<string, string> IdmData { get; set; } = new Dictionary<string, string>();
        public List<string> Files { get; set; } = new List<string>();
    }

    public class ServiceStore
    {
        public const string DataFileName = "service.json";
        public const string OutboxFolderName = "outbox";
        public const string FaxFileName = "fax.json";

        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings()
        {
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() },
        };

        public string Folder { get; private set; }

        private ServiceStore(string folder)
        {
            Folder = folder;
        }

        /// <summary>
        /// The data folder that a RestUrlTemplate ("&lt;ApiEndpoint&gt;/REST/{0}/json") names.
        /// </summary>
        public static string FolderFromTemplate(string restUrlTemplate)
        {
            if (String.IsNullOrWhiteSpace(restUrlTemplate))
            {
                throw new InvalidOperationException("RestUrlTemplate is not set.");
            }

            int rest = restUrlTemplate.IndexOf("/REST/", StringComparison.OrdinalIgnoreCase);
            string endpoint = rest >= 0 ? restUrlTemplate.Substring(0, rest) : restUrlTemplate;
            if (Uri.TryCreate(endpoint, UriKind.Absolute, out Uri uri))
            {
                if (!uri.IsFile)
                {
                    throw new InvalidOperationException("ApiEndpoint must be a file: URL naming the service data folder: " + endpoint);
                }

                return uri.LocalPath;
            }

            return Path.GetFullPath(endpoint);
        }

        public ServiceData Load()
        {
            var data = JsonConvert.DeserializeObject<ServiceData>(File.ReadAllText(Path.Combine(Folder, DataFileName)), JsonSettings);
            if (data == null || data.Account == null)
            {
                throw new InvalidDataException(DataFileName + " holds no Account.");
            }

            data.Logins = data.Logins ?? new List<LoginRecord>();
            data.Products = data.Products ?? new List<Product>();
            data.Contacts = data.Contacts ?? new List<Contact>();
            data.CoverPages = data.CoverPages ?? new List<FaxCoverPage>();
            return data;
        }

        /// <summary>
        /// Runs one service call: finds and reads the data folder, checks the credentials, and
        /// turns every failure into an unsuccessful result.
        /// </summary>
        internal static ApiResult<T> Call<T>(string restUrlTemplate, string user, string pass, Func<ServiceStore, ServiceData, LoginRecord, ApiResult<T>> work)
        {
            try
            {
                string folder = FolderFromTemplate(restUrlTemplate);
                if (!File.Exists(Path.Combine(folder, DataFileName)))
                {
                    return Fail<T>("Service data folder not found: " + folder);
                }

                var store = new ServiceStore(folder);
                ServiceData data = store.Load();
                LoginRecord login = data.Logins.FirstOrDefault(i => i != null
                    && String.Equals(i.UserName, user, StringComparison.OrdinalIgnoreCase)
                    && i.Password != null
                    && String.Equals(i.Password, pass, StringComparison.Ordinal));
                if (login == null)
                {
                    return Fail<T>("Invalid user name or password.");
                }

                return work(store, data, login);
            }
            catch (Exception ex)
            {
                return Fail<T>("Service error: " + ex.Message);
            }
        }

        internal static ApiResult<T> Fail<T>(string error)
        {
            return new ApiResult<T>(false, error, default(T));
        }

        internal static bool HasAccountAcl(ServiceData data, LoginInfo login, UserRoleLevel level)
        {
            return login.AclList != null && login.AclList.Any(i => i != null
                && i.ACLType == ACLType.Account
                && i.EntityId == data.Account.AccountId
                && i.UserRoleLevel >= level);
        }

        /// <summary>
        /// Every product with an account ACL, else the products the login has an ACL on.
        /// </summary>
        internal static List<Product> ProductsOf(ServiceData data, LoginInfo login)
        {
            if (HasAccountAcl(data, login, UserRoleLevel.User))
            {
                return data.Products.ToList();
            }

            var ids = new HashSet<Guid>((login.AclList ?? new List<LoginACL>())
                .Where(i => i != null && i.ACLType == ACLType.Product)
                .Select(i => i.EntityId));
            return data.Products.Where(i => ids.Contains(i.Id)).ToList();
        }

        /// <summary>
        /// Makes outbox/&lt;new id&gt;/, writes the files there unchanged, then fax.json.
        /// Returns the new id.
        /// </summary>
        internal string AddToOutbox(OutboxFax fax, List<FileDetail> files)
        {
            fax.Id = Guid.NewGuid().ToString("N");
            fax.CreatedUtc = DateTime.UtcNow;
            string dir = Path.Combine(Folder, OutboxFolderName, fax.Id);
            Directory.CreateDirectory(dir);

            int n = 0;
            foreach (FileDetail file in files)
            {
                n++;
                string name = Path.GetFileName(file.Filename ?? "");
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    name = name.Replace(c, '_');
                }
                name = n + "_" + (name.Length == 0 ? "file" : name);
                File.WriteAllBytes(Path.Combine(dir, name), file.FileContents ?? new byte[0]);
                fax.Files.Add(name);
            }

            File.WriteAllText(Path.Combine(dir, FaxFileName), JsonConvert.SerializeObject(fax, JsonSettings), new UTF8Encoding(false));
            return fax.Id;
        }
    }
}
