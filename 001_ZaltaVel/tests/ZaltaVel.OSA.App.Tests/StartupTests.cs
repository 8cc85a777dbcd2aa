using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using WF.SDK.Common;
using WF.SDK.Models;
using Xunit;
using ZaltaVel.OSA.App.Cache;
using ZaltaVel.OSA.App.Helpers;

namespace ZaltaVel.OSA.App.Tests
{
    /// <summary>
    /// The web app's start: the service starts (Program.Init as Main joins it: config, login,
    /// BulkLoader, contact cache, log file) and the rules that start rests on.
    /// </summary>
    [Collection(WebTestHost.Collection)]
    public class StartupTests
    {
        private readonly WebTestHost _host;

        public StartupTests(WebTestHost host) { _host = host; }

        [Fact]
        public async System.Threading.Tasks.Task Init_LogsIn_LoadsProductsLoginsAndContacts_AndServes()
        {
            Assert.True(AppApi.Auth);
            Assert.Equal(WebTestHost.AccountId, AppApi.Account.AccountId);
            Assert.Equal(new[] { WebTestHost.ProductId, WebTestHost.Product2Id }, AppApi.Products.Select(p => p.Id));
            Assert.Equal(new[] { WebTestHost.AdminUser, WebTestHost.SuperUser, WebTestHost.PlainUser }, AppApi.Logins.Select(l => l.UserName));

            Assert.Equal(Path.GetDirectoryName(_host.LogFile), AppConfig.FullLogPath);
            Assert.True(Directory.Exists(AppConfig.FullTempPath));
            var log = _host.LogText();
            Assert.Contains("BulkLoader completed successfully", log);
            Assert.Contains("contact cache refresh completed", log);
            Assert.Contains("Program.Init: Api initialization complete.", log);

            // The host built by Program.CreateHostBuilder answers.
            var response = await _host.CreateMfpClient().GetAsync("/admin");
            Assert.Equal(HttpStatusCode.MovedPermanently, response.StatusCode);
            Assert.Equal("/Admin/Login/", response.Headers.Location.OriginalString);
        }

        [Fact]
        public void Config_IsLoaded_AndClearPasswordIsSavedJumbled_ThenUpdatePasswordRestoresIt()
        {
            var jumbled = StringPasswordJumbler.JumbleString(WebTestHost.SuperPass);
            Assert.NotEqual(WebTestHost.SuperPass, jumbled);

            // Program.Init's UpdatePassword rewrote the clear password of the file in its jumbled form.
            Assert.Equal(jumbled, XDocument.Load(_host.ConfigFile).Root.Element("Pass").Value);

            var cfg = new AppAdminConfig().Load();
            Assert.Equal(WebTestHost.SuperUser, cfg.User);
            Assert.Equal(_host.ApiEndpoint, cfg.ApiEndpoint);
            Assert.False(cfg.UseHttps);
            Assert.Equal(jumbled, cfg.Pass);

            cfg.UpdatePassword();
            Assert.Equal(WebTestHost.SuperPass, cfg.Pass);
            Assert.Equal(jumbled, XDocument.Load(_host.ConfigFile).Root.Element("Pass").Value);
        }

        [Theory]
        [InlineData(WebTestHost.SuperUser, WebTestHost.SuperPass, true, UserRoleLevel.SuperUser, true)]
        [InlineData(WebTestHost.AdminUser, WebTestHost.AdminPass, true, UserRoleLevel.SuperUser, false)]
        [InlineData(WebTestHost.AdminUser, WebTestHost.AdminPass, true, UserRoleLevel.Admin, true)]
        [InlineData(WebTestHost.PlainUser, WebTestHost.PlainPass, false, UserRoleLevel.Admin, false)]
        [InlineData(WebTestHost.SuperUser, WebTestHost.AdminPass, false, UserRoleLevel.Admin, false)]
        public void AuthenticateWithAccount_NeedsAccountAclAtRole(string user, string pass, bool ourAccount, UserRoleLevel level, bool accepted)
        {
            var login = AppApi.Authenticate_WithAccount(user, pass, ourAccount ? WebTestHost.AccountId : (Guid?)null, level);
            Assert.Equal(accepted, login != null);
            if (accepted) Assert.Equal(user, login.UserName);

            // The same login on another account is refused.
            Assert.Null(AppApi.Authenticate_WithAccount(user, pass, Guid.NewGuid(), level));
        }

        [Fact]
        public void LicenseCheck_RefusedByTheServer_LeavesUnlicensed()
        {
            const string refused = "AppConfig.HasValidLicense failed. License Error. Failed the license check for modules: Asparagus, MFP.";
            int before = Regex.Matches(_host.LogText(), Regex.Escape(refused)).Count;

            AppApi.Licensed = true;
            AppApi.AppLicenseCheck();

            Assert.False(AppApi.Licensed);
            Assert.False(AppConfig.HasValidLicense);
            Assert.Equal(before + 1, Regex.Matches(_host.LogText(), Regex.Escape(refused)).Count);
        }

        [Theory]
        [InlineData(ContactVisibilityOptions.Account, "main", "", 0, 100, 3, "5551110001,5551110002,5551110003")]
        [InlineData(ContactVisibilityOptions.Account | ContactVisibilityOptions.Product | ContactVisibilityOptions.User, "main", "", 0, 100, 5, "5551110001,5551110002,5551110003,5552220001,5553330001")]
        [InlineData(ContactVisibilityOptions.Product | ContactVisibilityOptions.User, "second", "", 0, 100, 2, "5552220002,5553330001")]
        [InlineData(ContactVisibilityOptions.Account | ContactVisibilityOptions.Product, "main", "LEGAL", 0, 100, 1, "5551110001")]
        [InlineData(ContactVisibilityOptions.Account | ContactVisibilityOptions.User, "main", "(555) 333-0001", 0, 100, 1, "5553330001")]
        [InlineData(ContactVisibilityOptions.Account, "main", "", 1, 1, 3, "5551110002")]
        public void ContactCache_FiltersByVisibility_Searches_AndPages(ContactVisibilityOptions visibility, string product, string search, int skip, int limit, int total, string numbers)
        {
            var productId = product == "main" ? WebTestHost.ProductId : WebTestHost.Product2Id;
            var options = new ContactSearchOptions(WebTestHost.NewSessionId(), WebTestHost.SuperUserId, productId, search, skip, limit, visibility);

            var result = ContactCache.GetContacts(options);

            Assert.Equal(total, result.TotalContactsFound);
            Assert.Equal(numbers, string.Join(",", result.Result.Select(c => c.FaxNumber)));
        }

        [Fact]
        public void LifecycleLine_HasTheFieldsInOrder_AndApiCallLinesCarryChunkAndBytes()
        {
            var entry = OsaJobLifecycleLog.Create(OsaLifecyclePhase.JOB, OsaLifecycleEvent.STATUS_CHANGED, jobId: "job1");
            entry.Status = JobStatus.SCAN_STARTED;
            entry.PreviousStatus = JobStatus.UNSUBMITTED;
            entry.PhaseMs = 1234.56;
            entry.Add("readMs", 2.5);
            entry.Add("call", "Send|Fax");
            entry.Detail = "two  words\r\nhere";

            Assert.Matches(new Regex(@"^OSA-LIFECYCLE ts=\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\.\d{3}Z phase=JOB event=STATUS_CHANGED job=job1 " +
                                     @"status=SCAN_STARTED prevStatus=UNSUBMITTED phaseMs=1,234\.6 readMs=2\.5 call=Send'Fax detail=""two words here""$"),
                           OsaJobLifecycleLog.Build(entry));

            var job = new OsaFaxJob();
            OsaJobLifecycleLog.WriteApiCall(job, null, "SendFax", 12.5, false, chunk: 2, totalChunks: 3, requestBytes: 100, errorDetail: "no line");
            var line = _host.LogText().Split('\n').Last(l => l.Contains("job=" + job.JobId));
            Assert.Matches(@"\[OsaLifecycle\] .*OSA-LIFECYCLE ts=\S+ phase=API event=CALL job=" + job.JobId +
                           @" status=UNSUBMITTED phaseMs=12\.5 totalMs=\S+ bytes=100 result=FAIL call=SendFax index=2 of=3 detail=""no line""", line);
        }

        [Fact]
        public void LogMessage_XmlLineReadsBack_AndCsvRowDoublesQuotes()
        {
            var msg = new FCLogMessage("List<string> failed: a & b", "Mod<1>", LogSeverity.Error, "u", "h", "p");
            var back = FCLogMessage.Parse(msg.ToXMLString());
            Assert.Equal((msg.Message, msg.ModuleName, LogSeverity.Error), (back.Message, back.ModuleName, back.Severity));

            var row = new FCLogMessage("say \"hi\"", "M", LogSeverity.Error, "u", "h", "p").ToDelimitedRowString();
            Assert.EndsWith(",\"say \"\"hi\"\"\",\"Error\",\"h\",\"p\",\"M\",\"u\"", row);
        }
    }
}
