/*
 * Plays a scan-to-fax job from start to finish against the app's test host. The Entrypoint GET and
 * the POST of the MFP's settable elements open Main with a new job id. FaxParam stores the
 * recipients, GetScanJobSettings tells the scanner where to upload, ScanFileUpload hands over the
 * PDF, and Status reports the outcome. Most tests start a job through StartJob and look for sent
 * faxes in the outbox folder, matched by a unique subject. The constructor turns the licence flag
 * on and sets a default product and user. Dispose turns the licence flag off, restores the auth
 * flag it saw and clears the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZaltaVel.OSA.App.Tests
{
    /// <summary>
    /// The scan-to-fax job: the MFP panel pages and the flow, played as the panel browser and the
    /// MFP's scan sender would, through the app's HTTP pipeline. The licence server always refuses,
    /// so these tests pass the check themselves (AppApi.Licensed).
    /// </summary>
    [Collection(WebTestHost.Collection)]
    public class MfpFlowTests : IDisposable
    {
        /// <summary>What the MFP's GetJobSettableElements answers: simplex by default, duplex offered.</summary>
        private const string Elements = "{\"SCAN\":{\"DuplexMode\":{\"default\":\"simplex\",\"list\":[\"simplex\",\"duplex\"]},\"DuplexDir\":{\"default\":\"book\",\"list\":[\"book\",\"tablet\"]}}}";
        /// <summary>
        /// Lists only simplex, so Main leaves out the two-sided control.
        /// </summary>
        private const string SimplexOnly = "{\"SCAN\":{\"DuplexMode\":{\"default\":\"simplex\",\"list\":[\"simplex\"]}}}";
        /// <summary>
        /// A minimal PDF body. Its bytes are compared after sending to show that the upload reaches
        /// the fax unchanged.
        /// </summary>
        private static readonly byte[] Pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj <</Type /Catalog>> endobj\ntrailer <</Root 1 0 R>>\n%%EOF\n");

        private readonly WebTestHost _host;
        private readonly AppAdminConfig _config = AppConfig.AdminConfig;
        /// <summary>
        /// Captured before any test runs so that Dispose can undo the Entrypoint row that switches
        /// auth off.
        /// </summary>
        private readonly bool _auth = AppApi.Auth;

        public MfpFlowTests(WebTestHost host)
        {
            _host = host;
            AppApi.Licensed = true;
            _config.DefaultProdId = WebTestHost.ProductId;
            _config.DefaultUserId = WebTestHost.SuperUserId;
        }

        public void Dispose()
        {
            AppApi.Licensed = false;
            AppApi.Auth = _auth;
            _config.DefaultProdId = Guid.Empty;
            _config.DefaultUserId = Guid.Empty;
            _config.DefaultShowAccountContacts = false;
            _config.MfpDevices.Clear();
        }

        [Fact]
        public void PanelFlow_SendsTheScanAsFax_CoverPageFirst()
        {
            var mfp = _host.CreateMfpClient();
            var jobId = StartJob(mfp);

            var main = Body(mfp.GetAsync("/Main/" + jobId));
            // Main must point its script at this job's FaxParam address.
            Assert.Contains($"var faxParamUrl = \"/FaxParam/{jobId}\";", main);
            Assert.Contains("id=\"duplex\"", main);

            // A unique subject lets Outbox pick this run's faxes out of a folder shared by every
            // test.
            var subject = "Flow " + Guid.NewGuid().ToString("N");
            // The panel sends display casing, such as "Duplex" and "Tablet", and the scan settings
            // must come back lower-cased. The second recipient has no name.
            var reply = PostParams(mfp, jobId, new { FaxNumbers = new[] { "555-000-1111", "(555) 000-2222" }, RecipientNames = new[] { "Ann", "" },
                Subject = subject, FeedbackEmail = "fb@test.example", DuplexMode = "Duplex", DuplexDirection = "Tablet" });
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);

            var settings = JObject.Parse(Body(mfp.GetAsync("/GetScanJobSettings/" + jobId)));
            var expected = new JObject
            {
                ["FileFormat"] = "pdf", ["Resolution"] = "300", ["ColorMode"] = "grayscale", ["TransferProtocol"] = "http",
                ["FileName"] = jobId + ".pdf", ["HttpUrl"] = "http://localhost/ScanFileUpload/" + jobId,
                ["filetransferredUrl"] = "http://localhost/EventSink/" + jobId, ["DuplexMode"] = "duplex", ["DuplexDir"] = "tablet",
            };
            // An exact match: no extra keys, and the upload and event URLs are built from the
            // request host and the job id.
            Assert.True(JToken.DeepEquals(expected, settings), settings.ToString());

            // The page the MFP opens with its own job id must poll this app's Status address for
            // the job.
            var status = Body(mfp.GetAsync($"/JobStatus/{jobId}?mfpJobId=m1"));
            Assert.Contains($"var osaJobStatusUrl = \"/Status/{jobId}\";", status);

            Assert.Equal(HttpStatusCode.OK, Upload(mfp, (string)settings["HttpUrl"], (string)settings["FileName"]).StatusCode);
            // The whole pipe-separated line is compared, so any change to its fields or their
            // order breaks this check.
            Assert.Equal("status:Job Complete|description:The fax was submitted.|show-image:False|show-cancel-button:False|show-ok-button:True|/Main|10000",
                WaitForStatus(mfp, jobId, "Job Complete"));

            // With a cover page the product sends one fax per number: the merged page, then the scan.
            var faxes = Outbox(subject);
            // Each number arrives with its punctuation removed, so "(555) 000-2222" becomes
            // 5550002222. The numbers are sorted because the faxes can be recorded in either
            // order.
            Assert.Equal(new[] { "5550001111", "5550002222" }, faxes.Select(f => f.Fax["FaxNumbers"].Single().ToString()).OrderBy(n => n));
            foreach (var (fax, folder) in faxes)
            {
                // The file prefixes give the send order: the cover page first, then the scan under
                // its job file name, with its bytes unchanged.
                Assert.Equal(new[] { "1_CoverPage.txt", "2_" + jobId + ".pdf" }, fax["Files"].Select(f => f.ToString()));
                Assert.Equal(Pdf, File.ReadAllBytes(Path.Combine(folder, "2_" + jobId + ".pdf")));
                Assert.Equal("fb@test.example", (string)fax["FeedbackEmail"]);
            }
            var coverPages = faxes.Select(f => File.ReadAllText(Path.Combine(f.Folder, "1_CoverPage.txt"))).ToList();
            Assert.Contains(coverPages, c => c.Contains("To: Ann (5550001111)") && c.Contains("Subject: " + subject));
            // A recipient with an empty name is addressed by number alone on the cover page.
            Assert.Contains(coverPages, c => c.Contains("To: 5550002222 (5550002222)"));
        }

        /// <summary>
        /// Each row breaks one precondition: a plain client instead of CreateMfpClient's, auth
        /// switched off, or the licence switched off. Both the redirect and the page it leads to
        /// must say why.
        /// </summary>
        [Theory]
        [InlineData("not an MFP", "/NotMfp", "can only be used from the operation panel")]
        [InlineData("no account", "/NoConfig", "http://localhost/Admin/Login/")]
        [InlineData("not licensed", "/Error/", "Your PrireNia account is not licensed for this app. Contact the administrator.")]
        public void Entrypoint_SendsThePanelToThePageThatSaysWhy(string why, string location, string text)
        {
            // The plain client is built with redirects off so that the first reply's Location can
            // be checked.
            var client = why == "not an MFP"
                ? _host.CreateClient(new Microsoft.AspNetCore.Mvc.Testing.WebApplicationFactoryClientOptions { AllowAutoRedirect = false })
                : _host.CreateMfpClient();
            if (why == "no account") AppApi.Auth = false;
            if (why == "not licensed") AppApi.Licensed = false;

            var reply = Reply(client.GetAsync("/Entrypoint"));

            Assert.Equal(HttpStatusCode.Redirect, reply.StatusCode);
            Assert.StartsWith(location, reply.Headers.Location.OriginalString);
            Assert.Contains(text, Body(client.GetAsync(reply.Headers.Location)));
        }

        /// <summary>
        /// "INIT_IN_PROGRESS" posted in place of elements sends the panel back to Entrypoint to try
        /// again. Otherwise Main opens and shows the duplex control only when the elements list
        /// duplex.
        /// </summary>
        [Theory]
        [InlineData("INIT_IN_PROGRESS", "/Entrypoint", false)]
        [InlineData(SimplexOnly, "/Main/", false)]
        [InlineData(Elements, "/Main/", true)]
        public void EntrypointPost_RestartsWhileStarting_ElseOpensMain_WithTwoSidedWhenTheMfpCan(string elements, string location, bool twoSided)
        {
            var mfp = _host.CreateMfpClient();

            var reply = PostEntrypoint(mfp, elements);

            Assert.Equal(HttpStatusCode.Redirect, reply.StatusCode);
            Assert.StartsWith(location, reply.Headers.Location.OriginalString);
            Assert.Equal(twoSided, Body(mfp.GetAsync(reply.Headers.Location)).Contains("id=\"duplex\""));
        }

        /// <summary>
        /// Each refusal has its own status code and code text: an empty job id, an unknown job, an
        /// empty body, numbers that are only blank, and cut-off JSON.
        /// </summary>
        [Theory]
        [InlineData("", "{\"FaxNumbers\":[\"5551234\"]}", HttpStatusCode.BadRequest, "NO_JOB_ID")]
        [InlineData("unknown", "{\"FaxNumbers\":[\"5551234\"]}", HttpStatusCode.NotFound, "NO_SESSION")]
        [InlineData("job", "", HttpStatusCode.BadRequest, "EMPTY_BODY")]
        [InlineData("job", "{\"FaxNumbers\":[\" \"],\"Subject\":\"x\"}", HttpStatusCode.BadRequest, "MISSING_FAX_NUMBERS")]
        [InlineData("job", "{\"FaxNumbers\":", HttpStatusCode.BadRequest, "PARSE_FAILED")]
        public void FaxParam_RejectsWithACode(string job, string body, HttpStatusCode code, string text)
        {
            var mfp = _host.CreateMfpClient();
            // In the "job" rows a real job is started, so only the body is at fault.
            var jobId = job == "job" ? StartJob(mfp) : job;

            var reply = PostParams(mfp, jobId, body);

            Assert.Equal(code, reply.StatusCode);
            Assert.Equal(text, Body(reply));
        }

        [Fact]
        public void CanceledJob_RefusesParamsAndUpload_AndSendsNothing()
        {
            var mfp = _host.CreateMfpClient();
            var jobId = StartJob(mfp);
            var subject = "Canceled " + Guid.NewGuid().ToString("N");
            PostParams(mfp, jobId, new { FaxNumbers = new[] { "5551234" }, Subject = subject });
            var settings = JObject.Parse(Body(mfp.GetAsync("/GetScanJobSettings/" + jobId)));

            // Cancel answers with a code word rather than a status code. An unknown job gives
            // NOT_FOUND.
            Assert.Equal("CANCELED", Body(mfp.GetAsync("/Cancel/" + jobId)));
            Assert.Equal("NOT_FOUND", Body(mfp.GetAsync("/Cancel/nosuchjob")));

            Assert.StartsWith("status:Job Canceled|", Body(mfp.GetAsync("/Status/" + jobId)));
            var reply = PostParams(mfp, jobId, new { FaxNumbers = new[] { "5559999" } });
            // After a cancel, both a params post and an upload get 409, and the empty outbox shows
            // that nothing was sent.
            Assert.Equal(HttpStatusCode.Conflict, reply.StatusCode);
            Assert.Equal("JOB_NOT_ACCEPTING_PARAMS", Body(reply));
            Assert.Equal(HttpStatusCode.Conflict, Upload(mfp, (string)settings["HttpUrl"], (string)settings["FileName"]).StatusCode);
            Assert.Empty(Outbox(subject));
        }

        [Fact]
        public void AfterSubmit_CancelIsRefused_AndASecondUploadSendsNothing()
        {
            var mfp = _host.CreateMfpClient();
            var jobId = StartJob(mfp);
            var subject = "Once " + Guid.NewGuid().ToString("N");
            PostParams(mfp, jobId, new { FaxNumbers = new[] { "5551234" }, Subject = subject });
            var uploadUrl = "/ScanFileUpload/" + jobId;
            Assert.Equal(HttpStatusCode.OK, Upload(mfp, uploadUrl, jobId + ".pdf").StatusCode);
            WaitForStatus(mfp, jobId, "Job Complete");

            // Once a job has completed, cancel is refused and a repeat upload gets 409, so exactly
            // one fax is recorded.
            Assert.Equal("NOT_CANCELLABLE", Body(mfp.GetAsync("/Cancel/" + jobId)));
            Assert.Equal(HttpStatusCode.Conflict, Upload(mfp, uploadUrl, jobId + ".pdf").StatusCode);
            Assert.Single(Outbox(subject));
        }

        [Fact]
        public void UploadWithoutRecipients_IsRefused_AndFailsTheJob()
        {
            var mfp = _host.CreateMfpClient();
            var jobId = StartJob(mfp);
            var settings = JObject.Parse(Body(mfp.GetAsync("/GetScanJobSettings/" + jobId)));
            // No params were posted, so the settings carry no DuplexMode even though the MFP
            // offers duplex.
            Assert.Null(settings["DuplexMode"]);

            // An upload before any recipients were posted is a 400, and it moves the job to Job
            // Failed.
            Assert.Equal(HttpStatusCode.BadRequest, Upload(mfp, (string)settings["HttpUrl"], (string)settings["FileName"]).StatusCode);
            Assert.StartsWith("status:Job Failed|", Body(mfp.GetAsync("/Status/" + jobId)));
        }

        /// <summary>
        /// Columns: whether account contacts show by default, the device's account and user contact
        /// states (null means no device entry), the search text, the skip, the expected total and
        /// the numbers on the page. A total of -1 means Main has no search box, and the endpoint
        /// then reports 0. Row 2 has 3 contacts in total, and skipping 1 with a limit of 2 returns
        /// the second and third.
        /// </summary>
        [Theory]
        [InlineData(false, null, null, "", 0, -1, "")]
        [InlineData(true, null, null, "", 1, 3, "5551110002,5551110003")]
        [InlineData(true, MfpConfig.ShowContactState.Default, null, "archer", 0, 1, "5551110001")]
        [InlineData(true, MfpConfig.ShowContactState.Hide, MfpConfig.ShowContactState.Show, "", 0, 1, "5553330001")]
        [InlineData(true, MfpConfig.ShowContactState.Hide, null, "", 0, -1, "")]
        [InlineData(true, MfpConfig.ShowContactState.Hide, MfpConfig.ShowContactState.Show, "", 0, 1, "5553330002", true)]
        public void ContactSearch_FollowsTheMfpConfig_AndPages(bool accountByDefault, MfpConfig.ShowContactState? account, MfpConfig.ShowContactState? user,
            string search, int skip, int total, string numbers, bool plainUserByDefault = false)
        {
            // A default user other than the configured login sees its own Private contacts.
            if (plainUserByDefault) _config.DefaultUserId = WebTestHost.UserId;
            _config.DefaultShowAccountContacts = accountByDefault;
            if (account != null)
            {
                // This entry matters only if its serial matches the device the MFP client
                // presents. When no user state is given, the enum's default is used.
                _config.MfpDevices.Add(new MfpConfig { SerialNumber = "0123456789", _showAccountContacts = account.Value, _showUserContacts = user ?? default });
            }
            var mfp = _host.CreateMfpClient();
            var main = Body(mfp.GetAsync("/Main/" + StartJob(mfp)));
            Assert.Equal(total >= 0, main.Contains("id=\"searchText\""));

            // As the page's script does it: SEARCH/SKIP/LIMIT, without SEARCH when nothing is typed.
            var searchUrl = Regex.Match(main, "var searchUrl = \"([^\"]+)\";").Groups[1].Value;
            // Replaces the placeholder tail. For example, search "archer" with skip 0 gives
            // ".../archer/0/2", and an empty search gives ".../0/2". The limit is fixed at 2 so
            // that paging shows.
            var url = Regex.Replace(searchUrl, "SEARCH/SKIP/LIMIT$", (search == "" ? "" : search + "/") + skip + "/2");
            var contacts = JObject.Parse(Body(mfp.GetAsync(url)));

            Assert.Equal(Math.Max(total, 0), (int)contacts["TotalResults"]);
            Assert.Equal(numbers, string.Join(",", contacts["Contacts"].Select(c => (string)c["Number"])));
        }

        private static HttpResponseMessage Reply(System.Threading.Tasks.Task<HttpResponseMessage> reply) => reply.Result;
        private static string Body(HttpResponseMessage reply) => reply.Content.ReadAsStringAsync().Result;
        private static string Body(System.Threading.Tasks.Task<HttpResponseMessage> reply) => Body(reply.Result);

        /// <summary>Entrypoint GET, then the POST its page makes with the MFP's job settable elements.</summary>
        private static HttpResponseMessage PostEntrypoint(HttpClient mfp, string elements)
        {
            var page = Body(mfp.GetAsync("/Entrypoint"));
            // The page must ask the MFP for its settable elements through the JSONP callback. The
            // post below sends what the MFP would have answered.
            Assert.Contains("/GetJobSettableElements/v1?res=jsonp&amp;callback=GetJobSettableElementsCallback&amp;vkey=", page);
            var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            return mfp.PostAsync("/Entrypoint", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = token,
                ["JobSettableElements"] = elements,
            })).Result;
        }

        /// <summary>Opens the app as the panel does and returns the job id Main was opened with.</summary>
        private static string StartJob(HttpClient mfp, string elements = Elements)
        {
            var location = PostEntrypoint(mfp, elements).Headers.Location.OriginalString;
            Assert.StartsWith("/Main/", location);
            // The job id is whatever follows "/Main/" in the redirect.
            return location.Substring("/Main/".Length);
        }

        /// <summary>Posts the fax parameters as the Main page does: an object as JSON, a string as it is.</summary>
        private static HttpResponseMessage PostParams(HttpClient mfp, string jobId, object faxParams) =>
            mfp.PostAsync("/FaxParam/" + jobId, new StringContent(faxParams as string ?? JsonConvert.SerializeObject(faxParams), Encoding.UTF8, "application/json")).Result;

        private static HttpResponseMessage Upload(HttpClient mfp, string url, string fileName)
        {
            // The PDF goes in a multipart field named "file", under the file name the scan
            // settings gave.
            var form = new MultipartFormDataContent { { new ByteArrayContent(Pdf), "file", fileName } };
            return mfp.PostAsync(url, form).Result;
        }

        private static string WaitForStatus(HttpClient mfp, string jobId, string status)
        {
            // Gives up after 15 seconds and returns the last line read, so the caller's assertion
            // shows which status was reached instead.
            var until = DateTime.UtcNow.AddSeconds(15);
            while (true)
            {
                var line = Body(mfp.GetAsync("/Status/" + jobId));
                if (line.StartsWith("status:" + status + "|") || DateTime.UtcNow > until) return line;
                Thread.Sleep(50);
            }
        }

        /// <summary>The faxes the stand-in fax service recorded with this subject.</summary>
        private List<(JObject Fax, string Folder)> Outbox(string subject)
        {
            // Each sent fax is a subfolder holding fax.json and its files. Folders without
            // fax.json are skipped, and a missing outbox gives an empty list.
            var outbox = Path.Combine(_host.DataFolder, "outbox");
            if (!Directory.Exists(outbox)) return new List<(JObject, string)>();
            return Directory.GetDirectories(outbox)
                .Where(d => File.Exists(Path.Combine(d, "fax.json")))
                .Select(d => (JObject.Parse(File.ReadAllText(Path.Combine(d, "fax.json"))), d))
                .Where(f => (string)f.Item1["Subject"] == subject)
                .ToList();
        }
    }
}
