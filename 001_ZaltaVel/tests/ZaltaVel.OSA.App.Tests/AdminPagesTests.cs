/*
 * Drives the admin pages through the app's in-process test host. Clients have auto-redirect off,
 * so each test can assert the Location the app sends back. Each client keeps its own cookies, so
 * signing in on one client leaves the others anonymous. The tests share one host and the static
 * AppConfig.AdminConfig, so Dispose resets every setting these tests change and saves the file.
 * When the Account test left another login or a failed auth behind, Dispose also signs AppApi in
 * again. Helpers chain: Client builds the client, PostForm scrapes the antiforgery token from the
 * page before posting, PostJson parses the reply, and SignIn logs in as the super user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using Xunit;

#pragma warning disable xUnit1031 // the app's statics are shared: these tests run one at a time, blocking is fine

namespace ZaltaVel.OSA.App.Tests
{
    /// <summary>
    /// The admin configuration: the admin pages and their config endpoints, through the app's
    /// pipeline as a browser uses them (GET the page for the antiforgery token and cookie, then
    /// POST the form).
    /// </summary>
    [Collection(WebTestHost.Collection)]
    public class AdminPagesTests : IDisposable
    {
        /// <summary>
        /// The ids as the form posts them. Test 288 expects them to parse to WebTestHost.ProductId
        /// and WebTestHost.UserId.
        /// </summary>
        private const string ProductIdText = "c1000000-0000-0000-0000-000000000001", UserIdText = "b1000000-0000-0000-0000-000000000003";
        private readonly WebTestHost _host;
        /// <summary>
        /// Read once per test instance. The assertions check the app's changes through this object,
        /// and Dispose resets it.
        /// </summary>
        private readonly AppAdminConfig _config = AppConfig.AdminConfig;

        public AdminPagesTests(WebTestHost host) { _host = host; }

        public void Dispose()
        {
            _config.DefaultEmail = _config.DefaultSubject = _config.DefaultCoverPageFrom = "";
            _config.DefaultProdId = _config.DefaultUserId = Guid.Empty;
            _config.AllowAnyMfp = true;
            _config.DefaultShowAccountContacts = _config.DefaultShowProductContacts = _config.DefaultShowUserContacts = false;
            _config.MfpDevices.Clear();
            // AppApi is re-initialised only when the login differs from the super user or auth is
            // off. Otherwise the costly Init call is skipped.
            if (_config.User != WebTestHost.SuperUser || _config.Pass != WebTestHost.SuperPass || !AppApi.Auth)
            {
                _config.User = WebTestHost.SuperUser;
                _config.Pass = WebTestHost.SuperPass;
                AppApi.Init(true);
            }
            // Saved so that the config file on disk matches the reset state. Later tests read that
            // file directly.
            _config.Save();
        }

        /// <summary>
        /// A good super-user login redirects to Defaults. A wrong password, or an admin that is not
        /// a SuperUser, returns to the login page with the invalid query. A null password is left
        /// out of the form and lands on the plain login page.
        /// </summary>
        [Theory]
        [InlineData(WebTestHost.SuperUser, WebTestHost.SuperPass, "/Admin/Defaults")]
        [InlineData(WebTestHost.SuperUser, "wrong", "/Admin/Login?invalid=invalid")]
        [InlineData(WebTestHost.AdminUser, WebTestHost.AdminPass, "/Admin/Login?invalid=invalid")] // not a SuperUser
        [InlineData(WebTestHost.SuperUser, null, "/Admin/Login/")]
        public void Login_SignsInASuperUser_ElseShowsTheInvalidMessage(string user, string pass, string location)
        {
            var client = Client();
            var reply = PostForm(client, "/Admin/Login/", ("username", user), ("password", pass));
            Assert.Equal(location, reply.Headers.Location.OriginalString);

            // This GET shows whether a sign-in cookie was set: 200 only after a good login,
            // otherwise a 302 to the login page.
            var defaults = client.GetAsync("/Admin/Defaults").Result;
            Assert.Equal(location == "/Admin/Defaults" ? HttpStatusCode.OK : HttpStatusCode.Found, defaults.StatusCode);
            if (location.Contains("invalid"))
            {
                // The pretty-name redirect of /Admin/Login keeps the query, so the page says why.
                var moved = client.GetAsync(location).Result;
                Assert.Equal("/Admin/Login/?invalid=invalid", moved.Headers.Location.OriginalString);
                // Follows the trailing-slash address so that the page's message text can be
                // checked.
                Assert.Contains("Invalid username or password", client.GetStringAsync(moved.Headers.Location).Result);
            }
        }

        /// <summary>
        /// Forges the admin cookie with the app's own ticket protector. The cookie is accepted only
        /// when its instance claim equals AdminAuth.InstanceId. A random id or a missing claim is
        /// sent to login, just as an anonymous request is.
        /// </summary>
        [Theory]
        [InlineData("this launch", HttpStatusCode.OK)]
        [InlineData("an earlier launch", HttpStatusCode.Found)]
        [InlineData(null, HttpStatusCode.Found)]
        public void AdminCookie_IsAcceptedOnlyWithThisLaunchsInstanceClaim(string instance, HttpStatusCode expected)
        {
            var claims = new List<Claim> { new Claim(ClaimTypes.Name, WebTestHost.SuperUser), new Claim(ClaimTypes.Role, "Admin") };
            if (instance != null)
                claims.Add(new Claim(AdminAuth.InstanceClaimType, instance == "this launch" ? AdminAuth.InstanceId : Guid.NewGuid().ToString("N")));
            // The options for the cookie scheme hold the data protector the app uses, so the
            // forged ticket decrypts as a real one would.
            var options = _host.Services.GetRequiredService<IOptionsMonitor<CookieAuthenticationOptions>>().Get(CookieAuthenticationDefaults.AuthenticationScheme);
            var ticket = new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme)),
                CookieAuthenticationDefaults.AuthenticationScheme);

            var request = new HttpRequestMessage(HttpMethod.Get, "/Admin/Defaults");
            // The cookie must carry the app's admin cookie name, or the handler ignores it.
            request.Headers.Add("Cookie", "ZaltaVel.OSA.Admin=" + options.TicketDataFormat.Protect(ticket));
            var reply = Client().SendAsync(request).Result;

            Assert.Equal(expected, reply.StatusCode);
            if (expected == HttpStatusCode.Found)
                Assert.StartsWith("http://localhost/Admin/Login/", reply.Headers.Location.ToString());
        }

        [Fact]
        public void Defaults_SetsKnownIds_IgnoresUnknownOnes_ClearsAbsentOnes_AndGatesTheContactFlags()
        {
            var client = SignIn();
            // The first post sets every field. AllowContacts opens the per-kind flags, so the
            // account and user flags become true. The product flag, which is not posted, stays
            // false. AllowAnyMfp ends false because AllowAllMfp was not posted.
            var reply = PostJson(client, "/Admin/Defaults", ("DefaultEmail", "fb@test.example"), ("DefaultSubject", "Subj"), ("DefaultCoverPageFrom", "Desk"),
                ("DefaultProduct", ProductIdText), ("DefaultUser", UserIdText), ("AllowContacts", "true"), ("AllowAccountContacts", "true"), ("AllowUserContacts", "true"));
            Assert.Equal("Account Config Saved.", (string)reply["message"]);
            Assert.Equal((WebTestHost.ProductId, WebTestHost.UserId), (_config.DefaultProdId, _config.DefaultUserId));
            Assert.Equal((false, true, false, true), (_config.AllowAnyMfp, _config.DefaultShowAccountContacts, _config.DefaultShowProductContacts, _config.DefaultShowUserContacts));
            // Shows that the save reached the file and not just memory.
            Assert.Contains("<DefaultSubject>Subj</DefaultSubject>", File.ReadAllText(_host.ConfigFile));

            // An id the account doesn't hold keeps the old one; a missing select clears; no AllowContacts, no contacts.
            PostJson(client, "/Admin/Defaults", ("DefaultProduct", Guid.NewGuid().ToString()), ("AllowAllMfp", "true"), ("AllowAccountContacts", "true"));
            Assert.Equal((WebTestHost.ProductId, Guid.Empty), (_config.DefaultProdId, _config.DefaultUserId));
            Assert.Equal((true, false), (_config.AllowAnyMfp, _config.DefaultShowAccountContacts));
            Assert.Equal("Subj", _config.DefaultSubject); // fields not posted stay
        }

        /// <summary>
        /// The columns after reset are: the expected message, the login AppConfig holds afterwards,
        /// the subject afterwards, and what happened to device ACC1. A reset removes the device and
        /// clears the subject. An unchanged config, a failed login or a failed authentication keeps
        /// both. A successful switch keeps the subject but empties the device's default ids.
        /// </summary>
        [Theory]
        [InlineData(WebTestHost.SuperUser, WebTestHost.SuperPass, true, "Configuration Reset.", WebTestHost.SuperUser, "", "removed")]
        [InlineData(WebTestHost.SuperUser, WebTestHost.SuperPass, false, "Configuration Unchanged.", WebTestHost.SuperUser, "Subj", "kept")]
        [InlineData(WebTestHost.SuperUser, "new-pass", true, "Failed to Login with new Password. Configuration Unchanged.", WebTestHost.SuperUser, "Subj", "kept")]
        [InlineData(WebTestHost.PlainUser, WebTestHost.PlainPass, true, "Failed to Authenticate. Configuration Unchanged.", WebTestHost.SuperUser, "Subj", "kept")]
        [InlineData(WebTestHost.AdminUser, WebTestHost.AdminPass, false, "Successfully Switched Accounts.", WebTestHost.AdminUser, "Subj", "ids cleared")]
        public void Account_ResetsKeepsOrSwitches_AndFallsBackOnAFailedLogin(string user, string pass, bool reset, string message, string userAfter, string subjectAfter, string device)
        {
            _config.DefaultSubject = "Subj";
            _config.DefaultEmail = "fb@test.example";
            _config.MfpDevices.Add(new MfpConfig { SerialNumber = "ACC1", DefaultProductId = WebTestHost.ProductId, DefaultUserId = WebTestHost.UserId });
            var client = SignIn();

            var reply = PostJson(client, "/Admin/Account", ("AccountUsername", user), ("AccountPassword", pass),
                ("AccountResetConfig", reset ? "true" : null), ("AccountKeepDefaultEmail", "true"));

            Assert.Equal(message, (string)reply["message"]);
            // AppApi stays authenticated in every row. The password is the admin's only when the
            // switch succeeded, and otherwise the super user's.
            Assert.Equal((userAfter, userAfter == WebTestHost.AdminUser ? WebTestHost.AdminPass : WebTestHost.SuperPass, true), (AppConfig.User, AppConfig.Pass, AppApi.Auth));
            // The email survives every row because AccountKeepDefaultEmail is posted. The subject
            // is cleared only by a reset.
            Assert.Equal((subjectAfter, "fb@test.example"), (_config.DefaultSubject, _config.DefaultEmail));
            var devices = _config.MfpDevices.Select(d => d.DefaultProductId == Guid.Empty && d.DefaultUserId == Guid.Empty ? "ids cleared" : "kept").ToList();
            // SingleOrDefault also fails the test if more than one device is left.
            Assert.Equal(device, devices.SingleOrDefault() ?? "removed");
            // A post with a username but no password is refused whatever the row did before.
            Assert.False(PostJson(client, "/Admin/Account", ("AccountUsername", user)).Value<bool>("success"));
        }

        [Fact]
        public void MfpDevices_AddsUpdatesAndDeletes_AndPrinterConfigListsThemBySerial()
        {
            var client = SignIn();
            // Adds SN1 with ids and text fields. The contact fields are posted as "Show" and "2"
            // to check they are accepted, and the reply carries its success text under "error".
            var added = PostJson(client, "/Admin/MfpDevices", ("MfpSerialNumber", "SN1"), ("DefaultProduct", ProductIdText), ("DefaultUser", UserIdText), ("MfpName", "Lobby"),
                ("MfpLocation", "Floor 1"), ("AllowAccountContacts", "Show"), ("AllowUserContacts", "2"));
            Assert.Equal((true, "Printer Config Saved."), (added.Value<bool>("success"), (string)added["error"]));
            Assert.Contains("<SerialNumber>SN1</SerialNumber>", File.ReadAllText(_host.ConfigFile));

            // Posting the same serial updates SN1 in place. An empty Guid clears the default
            // product. Location and the account-contact state, which are not posted, go back to ""
            // and Default rather than keeping their old values, unlike the Defaults page.
            PostJson(client, "/Admin/MfpDevices", ("MfpSerialNumber", "SN1"), ("DefaultProduct", Guid.Empty.ToString()), ("DefaultUser", UserIdText), ("MfpName", "Lobby 2"));
            var mfp = Assert.Single(_config.MfpDevices);
            Assert.Equal(("Lobby 2", "", Guid.Empty, MfpConfig.ShowContactState.Default), (mfp.Name, mfp.Location, mfp.DefaultProductId, mfp._showAccountContacts));

            // PrinterConfig is a JSON object keyed by serial number, with each device's fields
            // under its key.
            var printers = JObject.Parse(client.GetStringAsync("/Admin/Config/PrinterConfig").Result);
            Assert.Equal(new[] { "SN1" }, printers.Properties().Select(p => p.Name));
            Assert.Equal(("Lobby 2", UserIdText), ((string)printers["SN1"]["Name"], (string)printers["SN1"]["DefaultUserId"]));

            // A delete needs only the serial. The confirmation comes back under "error" as well,
            // and the device also leaves the saved file.
            var deleted = PostJson(client, "/Admin/MfpDevices", ("MfpSerialNumber", "SN1"), ("MfpDelete", "true"));
            Assert.Equal("Printer Deleted.", (string)deleted["error"]);
            Assert.Empty(_config.MfpDevices);
            Assert.DoesNotContain("<SerialNumber>SN1</SerialNumber>", File.ReadAllText(_host.ConfigFile));
        }

        /// <summary>
        /// Each row is a query-style string that is split into fields below. Row 1 has no
        /// DefaultProduct, rows 2 and 3 have an unparsable id, and row 4 is a delete with an empty
        /// serial. Each row must be refused without storing a device.
        /// </summary>
        [Theory]
        [InlineData("MfpSerialNumber=SN2&DefaultUser=" + UserIdText, "Missing Required Fields")]
        [InlineData("MfpSerialNumber=SN2&DefaultUser=nope&DefaultProduct=" + ProductIdText, "Invalid ID")]
        [InlineData("MfpSerialNumber=SN2&DefaultUser=" + UserIdText + "&DefaultProduct=nope", "Invalid ID")]
        [InlineData("MfpDelete=true&MfpSerialNumber=", "Missing Required Fields")]
        public void MfpDevices_RefusesMissingFieldsAndInvalidIds(string form, string error)
        {
            // Split on & and then on =. Every piece needs an =, and "MfpSerialNumber=" posts the
            // serial as an empty string, not as a missing field.
            var fields = form.Split('&').Select(f => f.Split('=')).Select(f => (f[0], f[1])).ToArray();
            var reply = PostJson(SignIn(), "/Admin/MfpDevices", fields);
            Assert.Equal((false, error), (reply.Value<bool>("success"), (string)reply["error"]));
            Assert.Empty(_config.MfpDevices);
        }

        [Fact]
        public void ProductsAndAuthorizedUsers_NeedsSignIn_AndListsEachProductWithItsUsers()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, Client().GetAsync("/Admin/Config/ProductsAndAuthorizedUsers").Result.StatusCode); // an API: no redirect

            var json = JObject.Parse(SignIn().GetStringAsync("/Admin/Config/ProductsAndAuthorizedUsers").Result);
            // Flattens each product to "id name: user=id,...", so the order of products and of
            // users is checked as well. Only the first product lists the plain user.
            var products = json["products"].Select(p => $"{p["id"]} {p["name"]}: " + string.Join(",", p["users"].Select(u => $"{u["name"]}={u["id"]}")));
            Assert.Equal(new[]
            {
                $"{ProductIdText} Main Line: {WebTestHost.AdminUser}={WebTestHost.AdminId},{WebTestHost.SuperUser}={WebTestHost.SuperUserId},{WebTestHost.PlainUser}={UserIdText}",
                $"{WebTestHost.Product2Id} Second Line: {WebTestHost.AdminUser}={WebTestHost.AdminId},{WebTestHost.SuperUser}={WebTestHost.SuperUserId}",
            }, products);
        }

        /// <summary>
        /// Holding AppApi's private static lock freezes the refresh partway through. That makes it
        /// possible to see 202 for the start and 409 for a second start. After release, the status
        /// endpoint is polled until it reports completion.
        /// </summary>
        [Fact]
        public void CacheRefresh_Answers202_Then409WhileRunning_ThenCompletes()
        {
            var client = SignIn();
            var token = Token(client, "/Admin/Defaults");
            Assert.Equal(HttpStatusCode.BadRequest, client.PostAsync("/Admin/Config/CacheRefresh", null).Result.StatusCode); // no token

            // Holding AppApi's lock keeps the refresh running until released.
            var sync = typeof(AppApi).GetField("_sync", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Monitor.Enter(sync);
            try
            {
                // The first start answers Accepted while the refresh is still running, and its
                // body says so.
                var first = Refresh(client, token);
                Assert.Equal(HttpStatusCode.Accepted, first.StatusCode);
                Assert.True(JObject.Parse(first.Content.ReadAsStringAsync().Result).Value<bool>("isRunning"));
                Assert.Equal(HttpStatusCode.Conflict, Refresh(client, token).StatusCode);
            }
            finally { Monitor.Exit(sync); }

            // Polls every 50 ms for up to 30 seconds. On timeout the loop ends and the final
            // assertion fails on the last status read.
            JObject status;
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!(status = JObject.Parse(client.GetStringAsync("/Admin/Config/CacheRefresh").Result)).Value<bool>("hasCompleted") && DateTime.UtcNow < until)
                Thread.Sleep(50);
            Assert.Equal((true, "Cache refresh completed successfully."), (status.Value<bool>("succeeded"), (string)status["message"]));
        }

        private static HttpResponseMessage Refresh(HttpClient client, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "/Admin/Config/CacheRefresh");
            // The token goes in a header because this post has no form body.
            request.Headers.Add("RequestVerificationToken", token);
            return client.SendAsync(request).Result;
        }

        /// <summary>
        /// Redirects are not followed, so tests can read the 302 Location. Each call gives a new
        /// client, so each starts signed out.
        /// </summary>
        private HttpClient Client() => _host.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        private HttpClient SignIn()
        {
            var client = Client();
            var reply = PostForm(client, "/Admin/Login/", ("username", WebTestHost.SuperUser), ("password", WebTestHost.SuperPass));
            // The null-conditional makes a missing redirect fail as a mismatch rather than as a
            // NullReferenceException.
            Assert.Equal("/Admin/Defaults", reply.Headers.Location?.OriginalString);
            return client;
        }

        /// <summary>
        /// Scrapes the hidden antiforgery field. If the page has none, the regex finds no match and
        /// an empty string is returned.
        /// </summary>
        private static string Token(HttpClient client, string page) =>
            Regex.Match(client.GetStringAsync(page).Result, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

        /// <summary>GETs the page for its antiforgery token, then POSTs the fields (a null value is left out).</summary>
        private static HttpResponseMessage PostForm(HttpClient client, string page, params (string Name, string Value)[] fields)
        {
            var form = fields.Where(f => f.Value != null).Select(f => new KeyValuePair<string, string>(f.Name, f.Value)).ToList();
            // The token comes from a GET of the same page just before each post, so the
            // antiforgery cookie set by that GET matches it.
            form.Add(new KeyValuePair<string, string>("__RequestVerificationToken", Token(client, page)));
            return client.PostAsync(page, new FormUrlEncodedContent(form)).Result;
        }

        private static JObject PostJson(HttpClient client, string page, params (string Name, string Value)[] fields) =>
            JObject.Parse(PostForm(client, page, fields).Content.ReadAsStringAsync().Result);
    }
}
