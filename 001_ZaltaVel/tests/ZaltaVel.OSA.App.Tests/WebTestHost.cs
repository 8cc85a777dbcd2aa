/*
 * Builds a throwaway data folder holding service.json with one account, three logins of different
 * roles, two products, seven contacts and one cover page. It then points the app's admin config at
 * that folder and starts the app once for the whole collection. The constructor's order matters:
 * the data and the config are written before Program.Init reads them. The old log is deleted so
 * the readiness check sees only this run's lines. The wait loop holds construction until the
 * login, the bulk load and the contact cache are all done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Xml;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Xunit;
using ZaltaVel.OSA.App;
using ZaltaVel.OSA.App.Cache.Updater;

namespace ZaltaVel.OSA.App.Tests
{
    /// <summary>
    /// Every test class that touches AppConfig, AppApi or the caches joins this collection, so the
    /// fixture has written AdminConfig.xml before the app's statics first read it.
    /// </summary>
    [CollectionDefinition(WebTestHost.Collection)]
    public class WebTestCollection : ICollectionFixture<WebTestHost> { }

    /// <summary>
    /// Makes a stand-in data folder (stubs/PrireNia format) in a temp folder, writes AdminConfig.xml
    /// from the shipped template beside the entry assembly (where AppAdminConfig reads it), runs
    /// Program.Init as Main does and waits until the login, BulkLoader and contact cache are done.
    /// CreateClient/CreateMfpClient give an HttpClient on the app (Program.CreateHostBuilder).
    /// </summary>
    public class WebTestHost : WebApplicationFactory<Startup>
    {
        /// <summary>
        /// The collection name that test classes put in their Collection attribute to share this
        /// one fixture.
        /// </summary>
        public const string Collection = "web";

        /// <summary>
        /// These ids are fixed, so the same values land in service.json and can be used by tests
        /// without reading the file back.
        /// </summary>
        public static readonly Guid AccountId = new Guid("a1000000-0000-0000-0000-000000000001");
        public static readonly Guid SuperUserId = new Guid("b1000000-0000-0000-0000-000000000001");
        public static readonly Guid AdminId = new Guid("b1000000-0000-0000-0000-000000000002");
        public static readonly Guid UserId = new Guid("b1000000-0000-0000-0000-000000000003");
        /// <summary>"Main Line", with the cover page CoverPageId.</summary>
        public static readonly Guid ProductId = new Guid("c1000000-0000-0000-0000-000000000001");
        /// <summary>"Second Line", no cover page.</summary>
        public static readonly Guid Product2Id = new Guid("c1000000-0000-0000-0000-000000000002");
        public static readonly Guid CoverPageId = new Guid("d1000000-0000-0000-0000-000000000001");

        /// <summary>
        /// ServiceData writes these credentials into Logins, and the super user pair also goes into
        /// AdminConfig.xml as the app's own login.
        /// </summary>
        public const string SuperUser = "super@test.example", SuperPass = "Super-Pass1";
        public const string AdminUser = "admin@test.example", AdminPass = "Admin-Pass2";
        public const string PlainUser = "user@test.example", PlainPass = "User-Pass3";

        /// <summary>A device id as the MFP sends it; its serial is "0123456789".</summary>
        public const string DeviceId = "sn0123456789sharp mx-3071";

        public string DataFolder { get; }
        public string ApiEndpoint { get; }
        public string ConfigFile { get; }
        /// <summary>
        /// The app's log under BinFolder, read by LogText and by the readiness wait.
        /// </summary>
        public string LogFile { get; }

        public WebTestHost()
        {
            // A fresh GUID per fixture keeps separate runs from sharing a folder.
            DataFolder = Path.Combine(Path.GetTempPath(), "osa-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, "service.json"), JsonConvert.SerializeObject(ServiceData(), Newtonsoft.Json.Formatting.Indented));
            ApiEndpoint = new Uri(DataFolder).AbsoluteUri;

            var bin = AppAdminConfig.BinFolder;
            var doc = new XmlDocument();
            doc.Load(Path.Combine(AppContext.BaseDirectory, "AdminConfig.xml.template"));
            // SelectSingleNode returns null when the template lacks the node, so a missing element
            // fails here with a NullReferenceException. When several nodes match, only the first
            // is set.
            void Set(string xpath, string value) => doc.SelectSingleNode(xpath).InnerText = value;
            Set("/AppAdminConfig/ApiEndpoint", ApiEndpoint);
            Set("/AppAdminConfig/User", SuperUser);
            Set("/AppAdminConfig/Pass", SuperPass);
            Set("/AppAdminConfig/UseHttps", "false");
            Set("/AppAdminConfig/Urls/string", "http://127.0.0.1:5081");
            // Overwrites any AdminConfig.xml already in BinFolder.
            ConfigFile = Path.Combine(bin, "AdminConfig.xml");
            doc.Save(ConfigFile);

            LogFile = Path.Combine(bin, "Log", "OSA-Application.log");
            // Removing the old log means the wait below can only match "contact cache refresh
            // completed" from this run.
            if (File.Exists(LogFile)) File.Delete(LogFile);

            Program.Init();

            // Polls every 100 ms for up to 60 seconds, and all three signals must hold at once. A
            // timeout throws with the log so far, so the cause shows in the failed fixture.
            var until = DateTime.UtcNow.AddSeconds(60);
            while (!(AppApi.InitDone && CacheUpdater.GetStatus().HasCompleted && LogText().Contains("contact cache refresh completed")))
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("Program.Init did not finish. Log:\n" + LogText());
                Thread.Sleep(100);
            }
        }

        /// <summary>The app's log so far ("" before it exists).</summary>
        public string LogText()
        {
            try
            {
                // FileShare.ReadWrite | Delete lets this read succeed while the app holds the log
                // open for writing. A missing file or folder throws an IOException subtype, which
                // the catch turns into "".
                using (var s = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var r = new StreamReader(s))
                    return r.ReadToEnd();
            }
            catch (IOException) { return ""; }
        }

        /// <summary>A client that sends the MFP panel's headers on every request and does not follow redirects.</summary>
        public HttpClient CreateMfpClient(string sessionId = null, string deviceId = DeviceId)
        {
            // With redirects off, tests get the redirect response itself instead of its target.
            var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            // A null sessionId gets a fresh one, so each client starts a new session unless one is
            // passed in.
            AddMfpHeaders(client.DefaultRequestHeaders, sessionId ?? NewSessionId(), deviceId);
            return client;
        }

        /// <summary>
        /// Format "N" gives 32 hex digits without hyphens.
        /// </summary>
        public static string NewSessionId() => Guid.NewGuid().ToString("N");

        public static void AddMfpHeaders(HttpHeaders headers, string sessionId, string deviceId = DeviceId,
            string panelSize = "1024x600", string osaVersion = "5.0", string alternative = "", string deviceIp = "127.0.0.1")
        {
            headers.Add(OsaRequestInfo.HEADER_DEVICE_ID, deviceId);
            headers.Add(OsaRequestInfo.HEADER_SESSION_ID, sessionId);
            headers.Add(OsaRequestInfo.HEADER_PANEL_SIZE, panelSize);
            headers.Add(OsaRequestInfo.HEADER_OSA_VERSION, osaVersion);
            headers.Add(OsaRequestInfo.HEADER_ALTERNATIVE, alternative);
            // Passing null for deviceIp leaves out only that header. The other five are always
            // added, with alternative sent as an empty value by default.
            if (deviceIp != null) headers.Add(OsaRequestInfo.HEADER_DEVICE_IP, deviceIp);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The folder is deleted after the base factory is disposed, and any failure is
            // swallowed so this step never throws.
            try { Directory.Delete(DataFolder, true); } catch { }
        }

        /// <summary>
        /// Newtonsoft serializes these anonymous objects into service.json, and their property
        /// names become the JSON keys, so renaming a property changes the file the app reads.
        /// </summary>
        private static object ServiceData()
        {
            object Acl(string type, Guid entity, string role) => new { ACLType = type, EntityId = entity, UserRoleLevel = role };
            // n must be 1 to 9 because it is appended to eleven zero digits in the last group. For
            // example, n = 3 gives e1000000-0000-0000-0000-000000000003, while n = 10 would make
            // thirteen digits and the Guid constructor would throw.
            object Contact(int n, Guid owner, string type, string first, string last, string company, string fax) =>
                new { Id = new Guid($"e1000000-0000-0000-0000-00000000000{n}"), OwnerId = owner, Type = type, FirstName = first, LastName = last, CompanyName = company, FaxNumber = fax };

            // Each contact's OwnerId follows its Type: the account for Public, a product for
            // Product and a login for Private.
            return new
            {
                Account = new { AccountId },
                Logins = new[]
                {
                    new { Id = SuperUserId, UserName = SuperUser, Password = SuperPass, AclList = new[] { Acl("Account", AccountId, "SuperUser") } },
                    new { Id = AdminId, UserName = AdminUser, Password = AdminPass, AclList = new[] { Acl("Account", AccountId, "Admin") } },
                    new { Id = UserId, UserName = PlainUser, Password = PlainPass, AclList = new[] { Acl("Product", ProductId, "User") } },
                },
                Products = new[]
                {
                    new { Id = ProductId, Name = "Main Line", InboundNumber = "5550001000", OutboundCSID = "MAIN", OutboundANI = "5550001000", FaxHeader = "Test Main", DefaultCoverPageId = CoverPageId },
                    new { Id = Product2Id, Name = "Second Line", InboundNumber = "5550002000", OutboundCSID = "SECOND", OutboundANI = "5550002000", FaxHeader = "Test Second", DefaultCoverPageId = Guid.Empty },
                },
                Contacts = new[]
                {
                    Contact(1, AccountId, "Public", "Alice", "Archer", "Archer Legal", "5551110001"),
                    Contact(2, AccountId, "Public", "Bob", "Baker", "Baker Supplies", "5551110002"),
                    Contact(3, AccountId, "Public", "Cara", "Cole", "", "5551110003"),
                    Contact(4, ProductId, "Product", "Dan", "Diaz", "Diaz Accounting", "5552220001"),
                    Contact(5, Product2Id, "Product", "Eve", "Evans", "", "5552220002"),
                    Contact(6, SuperUserId, "Private", "Fay", "Fox", "", "5553330001"),
                    Contact(7, UserId, "Private", "Gus", "Gray", "", "5553330002"),
                },
                CoverPages = new[]
                {
                    new { Id = CoverPageId, Name = "Standard", Body = "To: {To} ({RecipientFaxNumber})\nFrom: {From} ({SenderFaxNumber})\nDate: {Date}\nSubject: {Subject}" },
                },
            };
        }
    }
}
