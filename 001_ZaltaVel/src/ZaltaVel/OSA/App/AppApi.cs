/*
 * Keeps the app-wide fax API state in one place: the Auth and Licensed flags, the Account, and the
 * product and login lists, each list sorted. It also holds the calls that fill, refresh and use
 * that state. The static constructor runs Setup, which points the SDK interfaces at the configured
 * REST endpoint. Init loads everything on the caller's thread. InitThreaded authenticates on the
 * caller's thread, then runs the licence check, the product/login load and the contact cache
 * refresh on a new thread. RefreshCache swaps in new values only after every step succeeds, and
 * SendFax resolves a job's product from the cached Products before building its send requests.
 */
namespace ZaltaVel.OSA.App
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;

    using WF.SDK.Common;
    using WF.SDK.Fax;
    using WF.SDK.Mgt;
    using WF.SDK.Models;

    using ZaltaVel.OSA.App.Cache.Updater;

    public static class AppApi
    {
        /// <summary>
        /// Source tag that most methods here pass to AppLog; AppLicenseCheck logs under
        /// nameof(AppConfig) instead.
        /// </summary>
        public const string MODNAME = nameof(AppApi);

        /// <summary>
        /// Serialises the init, refresh and load steps so their writes to Account, Products, Logins
        /// and the flags do not interleave. C# lock is reentrant, which these paths rely on:
        /// InitThreaded holds it while InitAuthorization takes it again, and Init holds it while
        /// LoadUsersAndProducts_NoFinalize does.
        /// </summary>
        private static object _sync;
        /// <summary>
        /// Set on the first Setup call, so later calls return at once and the URL templates are
        /// assigned only once per process.
        /// </summary>
        private static bool _setup;

        /// <summary>
        /// Runs before any member of AppApi is first used, so the URL templates and app source are
        /// set before the first API call made through this class.
        /// </summary>
        static AppApi()
        {
            _sync = new object();
            _setup = false;
            Setup();
        }

        /// <summary>
        /// True from the moment an init sets InitStarted until the load finishes and clears it, for
        /// example while the InitThreaded worker thread is still loading.
        /// </summary>
        public static bool InitLoading => InitStarted && !InitDone;
        public static bool Auth { get; set; } = false;
        public static bool Licensed { get; set; } = false;
        public static AccountInfo Account { get; set; } = null;
        public static List<Product> Products { get; set; } = new List<Product>();
        public static List<LoginInfo> Logins { get; set; } = new List<LoginInfo>();
        /// <summary>
        /// Set true only after products and logins are loaded, either by Init, by the background
        /// finalize step or by a successful RefreshCache; FlushApiCache sets it back to false.
        /// </summary>
        public static bool InitDone { get; private set; } = false;
        /// <summary>
        /// Set while an init is in flight. InitThreaded and Init return early when it is set unless
        /// force is passed.
        /// </summary>
        public static bool InitStarted { get; private set; } = false;

        public static void Setup()
        {
            if (_setup)
            {
                return;
            }

            _setup = true;
            // Every interface gets the same template, endpoint + "/REST/{0}/" + encoding, with {0}
            // left as a format placeholder.
            FaxInterface.RestUrlTemplate = AppConfig.ApiEndpoint + "/REST/{0}/" + AppConfig.Encoding;
            ContactInterface.RestUrlTemplate = AppConfig.ApiEndpoint + "/REST/{0}/" + AppConfig.Encoding;
            AccountingInterface.RestUrlTemplate = AppConfig.ApiEndpoint + "/REST/{0}/" + AppConfig.Encoding;
            SecurityInterface.RestUrlTemplate = AppConfig.ApiEndpoint +  "/REST/{0}/" + AppConfig.Encoding;
            ProfileInterface.RestUrlTemplate = AppConfig.ApiEndpoint +  "/REST/{0}/" + AppConfig.Encoding;
            SetupInterface.RestUrlTemplate = AppConfig.ApiEndpoint + "/REST/{0}/" + AppConfig.Encoding;
            ReportInterface.RestUrlTemplate = AppConfig.ApiEndpoint + "/REST/{0}/" + AppConfig.Encoding;
            WorkflowInterface.RestUrlTemplate = AppConfig.ApiEndpoint + "/REST/{0}/" + AppConfig.Encoding;
            FaxManagementInterface.RestUrlTemplate = AppConfig.ApiEndpoint + "/REST/{0}/" + AppConfig.Encoding;

            // The same app source string is passed to SetupInterface.LicenseCheck in
            // AppLicenseCheck.
            FaxInterface.AppSource = "SharpOSA";
        }

        /// <summary>
        /// Flushes the cache, then checks three things in order: the credentials authenticate, the
        /// account info loads, and the login holds an Account ACL on that account at Admin level or
        /// above. A failure at any step throws inside the try, is logged, and leaves Auth false.
        /// Success sets Auth true but loads no products or logins; InitThreaded reads Auth
        /// afterwards to decide whether to start the loader thread.
        /// </summary>
        private static void InitAuthorization()
        {
            try
            {
                lock (_sync)
                {
                    // Flushing first means a failed attempt leaves a null Account and empty lists
                    // instead of data from an earlier login.
                    FlushApiCache();

                    var authResult = FaxInterface.Authenticate(AppConfig.User, AppConfig.Pass);
                    if (!authResult.Success)
                    {
                        Auth = false;
                        throw new FCException("Failed to Authenticate during AppApi.Init():" + authResult.ErrorString);
                    }

                    // LoadAccountInfo catches its own exceptions and sets Account only on a
                    // successful result, so after the flush above any failure shows up here as a
                    // null Account.
                    LoadAccountInfo();
                    if (Account == null)
                    {
                        Auth = false;
                        throw new FCException("Auth was found to be false in AppApi.Init()");
                    }

                    // This overload forwards Account.AccountId, so the login must have an Account
                    // ACL for this exact account, at the default Admin level or higher.
                    var authAcctResult = AppApi.Authenticate_WithAccount(AppConfig.User, AppConfig.Pass, Account); // Assert signing in with a valid Account.
                    if (authAcctResult == null)
                    {
                        Auth = false;
                        throw new FCException("Login was found to be null in AppApi.Init()");
                    }

                    Auth = true;
                }
            }
            catch (Exception ex)
            {
                AppLog.WriteError($"Failed to Initiate {nameof(AppApi)} for user: {AppConfig.User}. Error: {ex}",
                                   MODNAME);

                Auth = false;
                // InitStarted is left alone here; InitThreaded sees Auth false, throws, and its
                // catch clears InitStarted.
                InitDone = false;
            }
        }

        /// <summary>
        /// Runs on the worker thread. After the load it marks init complete and clears InitStarted,
        /// so InitLoading turns false and RefreshCache stops short-circuiting.
        /// </summary>
        private static void LoadUsersAndProducts_Finalize()
        {
            LoadUsersAndProducts_NoFinalize();

            InitDone = true;
            InitStarted = false;
        }

        /// <summary>
        /// Loads products and logins with BulkLoader under the lock without touching InitDone or
        /// InitStarted, so Init can set those itself. Unlike RefreshCache, a failed load is only
        /// logged here, and Products and Logins are still replaced from bl.Data.
        /// </summary>
        private static void LoadUsersAndProducts_NoFinalize()
        {
            lock (_sync)
            {
                AppLog.WriteStatus("AppApi.LoadUsersAndProducts() called. Starting BulkLoader", MODNAME);
                BulkLoader bl = new BulkLoader(AppConfig.User, AppConfig.Pass);

                if (bl.LoadSuccess)
                {
                    AppLog.WriteStatus("AppApi.LoadUsersAndProducts(). BulkLoader completed successfully.", MODNAME);
                    AppLog.WriteStatus("BulkLoader Stats: " + bl.LoadInfo, MODNAME);
                    AppLog.WriteStatus("BulkLoader Load Time (Secs): " + bl.LoadTimeSecs.ToString(), MODNAME);
                }
                else
                {
                    AppLog.WriteStatus("AppApi.LoadUsersAndProducts() called. BulkLoader completed with errors. Error: " + bl.LoadErr, MODNAME);
                }

                // Products are ordered by InboundNumber and logins by UserName, so readers of the
                // cache see a stable order.
                Products = bl.Data.Products.OrderBy(i => i.InboundNumber).ToList();
                Logins = bl.Data.Logins.OrderBy(i => i.UserName).ToList();
            }
        }

        /// <summary>
        /// Returns true only when re-authentication, account info, an Admin check on that account
        /// and a full BulkLoader load all succeed. Only then are Account, Products, Logins and the
        /// flags replaced together, so any failed refresh keeps the previous cache. If init has not
        /// completed, it starts a forced InitThreaded unless one is already running, and returns
        /// false.
        /// </summary>
        public static bool RefreshCache()
        {
            // This unlocked check avoids waiting on _sync while an init holds it. The same test is
            // repeated inside the lock, because the state can change before the lock is taken.
            if (!InitDone)
            {
                if (!InitStarted)
                {
                    AppLog.WriteStatus(
                        "AppApi.RefreshCache() called before initialization completed. Retrying initialization.",
                        MODNAME);
                    AppApi.InitThreaded(force: true);
                }

                return false;
            }

            AppLog.WriteStatus("AppApi.RefreshCache() called.", MODNAME);
            try
            {
                lock (_sync)
                {
                    if (!InitDone)
                    {
                        if (!InitStarted)
                        {
                            AppApi.InitThreaded(force: true);
                        }

                        return false;
                    }

                    var authResult = FaxInterface.Authenticate(AppConfig.User, AppConfig.Pass);
                    if (!authResult.Success)
                    {
                        AppLog.WriteError(
                            $"{nameof(AppApi)}.{nameof(AppApi.RefreshCache)}() failed to authenticate user: {AppConfig.User}. Error: {authResult.ErrorString}",
                            MODNAME);
                        return false;
                    }

                    var accountInfoResult = FaxInterface.GetAccountInfo(AppConfig.User, AppConfig.Pass);
                    // Accepts only a non-null, successful result with a non-null Result; err tells
                    // a missing result apart from an API error string.
                    if (accountInfoResult == null || !accountInfoResult.Success || accountInfoResult.Result == null)
                    {
                        var err = accountInfoResult == null ? "No API result was returned." : accountInfoResult.ErrorString;
                        AppLog.WriteError(
                            $"{nameof(AppApi)}.{nameof(AppApi.RefreshCache)}() failed to load account info for user: {AppConfig.User}. Error: {err}",
                            MODNAME);
                        return false;
                    }

                    // Checks against the freshly fetched account, not the cached Account, so the
                    // admin check matches the account about to be stored.
                    var admin = AppApi.Authenticate_WithAccount(
                        AppConfig.User,
                        AppConfig.Pass,
                        accountInfoResult.Result,
                        UserRoleLevel.Admin);
                    if (admin == null)
                    {
                        AppLog.WriteError(
                            $"{nameof(AppApi)}.{nameof(AppApi.RefreshCache)}() failed because user {AppConfig.User} is not an admin for account {accountInfoResult.Result.AccountId}.",
                            MODNAME);
                        return false;
                    }

                    AppLog.WriteStatus($"{nameof(AppApi)}.{nameof(AppApi.RefreshCache)}() starting {nameof(BulkLoader)}.", MODNAME);
                    BulkLoader bl = new BulkLoader(AppConfig.User, AppConfig.Pass);
                    // Any missing part of the loaded data counts as failure, so the lists assigned
                    // below are never null.
                    if (!bl.LoadSuccess || bl.Data == null || bl.Data.Products == null || bl.Data.Logins == null)
                    {
                        AppLog.WriteError(
                            $"{nameof(AppApi)}.{nameof(AppApi.RefreshCache)}() {nameof(BulkLoader)} failed. Error: {bl.LoadErr}",
                            MODNAME);
                        return false;
                    }

                    // The sorted lists are built before any cached value is assigned, so an
                    // exception while sorting leaves the old cache in place.
                    var refreshedProducts = bl.Data.Products.OrderBy(i => i.InboundNumber).ToList();
                    var refreshedLogins = bl.Data.Logins.OrderBy(i => i.UserName).ToList();

                    Account = accountInfoResult.Result;
                    Products = refreshedProducts;
                    Logins = refreshedLogins;
                    Auth = true;
                    InitDone = true;
                    InitStarted = false;

                    // AppLicenseCheck reads Account and Auth, so it has to run after they are
                    // assigned above; run earlier, it would find the old state.
                    AppLicenseCheck();
                    // Only writes warnings; a missing mapping does not make the refresh fail.
                    LogMissingConfiguredEntities(refreshedProducts, refreshedLogins);

                    AppLog.WriteStatus(
                        $"{nameof(AppApi)}.{nameof(AppApi.RefreshCache)}() completed successfully. Products={refreshedProducts.Count}, Logins={refreshedLogins.Count}",
                        MODNAME);
                    return true;
                }
            }
            catch (Exception ex)
            {
                AppLog.WriteError(
                    $"{nameof(AppApi)}.{nameof(AppApi.RefreshCache)}() failed. Keeping existing cache values. Error: {ex}",
                    MODNAME);
                return false;
            }
        }

        /// <summary>
        /// Compares the configured default product and user IDs, both account-level and per MFP
        /// device, against the newly loaded lists, and writes one warning for each ID that is not
        /// found. It changes no state. A null AdminConfig or device list ends the check early, and
        /// null device entries are skipped.
        /// </summary>
        private static void LogMissingConfiguredEntities(List<Product> products, List<LoginInfo> logins)
        {
            if (AppConfig.AdminConfig == null)
            {
                return;
            }

            // Hash sets keep each configured-ID lookup constant time instead of scanning the
            // lists.
            var productIds = new HashSet<Guid>(products.Select(i => i.Id));
            var loginIds = new HashSet<Guid>(logins.Select(i => i.Id));

            LogMissingProductMapping("account default", AppConfig.AdminConfig.DefaultProdId, productIds);
            LogMissingUserMapping("account default", AppConfig.AdminConfig.DefaultUserId, loginIds);

            if (AppConfig.AdminConfig.MfpDevices == null)
            {
                return;
            }

            foreach (var mfp in AppConfig.AdminConfig.MfpDevices)
            {
                if (mfp == null)
                {
                    continue;
                }

                // For example, a device named "Lobby" is reported as "MFP 'Lobby'", and one with a
                // blank name as plain "MFP".
                var mappingName = String.IsNullOrWhiteSpace(mfp.Name) ? "MFP" : $"MFP '{mfp.Name}'";
                LogMissingProductMapping(mappingName, mfp.DefaultProductId, productIds);
                LogMissingUserMapping(mappingName, mfp.DefaultUserId, loginIds);
            }
        }

        /// <summary>
        /// Guid.Empty means no mapping is configured, so it is silent. A non-empty ID absent from
        /// productIds, such as a default product deleted on the server, produces one warning.
        /// </summary>
        private static void LogMissingProductMapping(string mappingName, Guid productId, HashSet<Guid> productIds)
        {
            if (productId == Guid.Empty || productIds.Contains(productId))
            {
                return;
            }

            AppLog.WriteWarn(
                $"Configured {mappingName} product ID ({productId}) was not found in the refreshed product cache.",
                MODNAME);
        }

        /// <summary>
        /// Same rule for users: Guid.Empty is silent, and a non-empty ID that is not among the
        /// loaded login IDs produces one warning.
        /// </summary>
        private static void LogMissingUserMapping(string mappingName, Guid userId, HashSet<Guid> loginIds)
        {
            if (userId == Guid.Empty || loginIds.Contains(userId))
            {
                return;
            }

            AppLog.WriteWarn(
                $"Configured {mappingName} user ID ({userId}) was not found in the refreshed user cache.",
                MODNAME);
        }

        /// <summary>
        /// Runs on the background thread that InitThreaded starts. A failure in the licence check
        /// or the load is logged and clears InitStarted, so a later RefreshCache starts the init
        /// again. A contact cache failure is logged only.
        /// </summary>
        private static void InitThreadedWork()
        {
            try
            {
                // The licence check runs first because it needs the Account and Auth that
                // InitAuthorization set on the calling thread before this thread was started.
                AppLicenseCheck();
                LoadUsersAndProducts_Finalize();
            }
            catch (Exception ex)
            {
                AppLog.WriteError(
                    $"AppApi.InitThreadedWork() failed to license check and load users/products. Error: {ex}",
                    MODNAME);
                InitStarted = false;
                return;
            }

            try
            {
                AppLog.WriteStatus("AppApi.InitThreadedWork() refreshing contact cache.", MODNAME);
                // Reached only after the product and login load succeeded, since the first catch
                // returns.
                ContactCacheUpdater.RefreshCache();
                AppLog.WriteStatus("AppApi.InitThreadedWork() contact cache refresh completed.", MODNAME);
            }
            catch (Exception ex)
            {
                // Contact cache is useful, but DID/CSID cache warmup should not fail because of it.
                AppLog.WriteError(
                    $"AppApi.InitThreadedWork() contact cache refresh failed. Error: {ex}",
                    MODNAME);
            }
        }

        /// <summary>
        /// Authorisation runs synchronously under the lock, so Auth is known when this returns; the
        /// licence check and the loads run on a new thread. force skips both the InitStarted and
        /// the InitDone guards, and RefreshCache uses it to retry. A failed login throws into the
        /// catch, which resets Auth, InitDone and InitStarted together.
        /// </summary>
        public static void InitThreaded(bool force = false)
        {
            // Unlocked fast path for callers that arrive while an init is already running.
            if (InitStarted && !force)
            {
                return;
            }

            AppLog.WriteStatus($"AppApi.InitThreaded() called. Force={force} InitDone={InitDone}", MODNAME);

            try
            {
                lock (_sync)
                {
                    if (InitDone && !force)
                    {
                        return;
                    }

                    // Set before the login so that concurrent RefreshCache and unforced init calls
                    // back off while this one runs.
                    InitStarted = true;
                    FlushApiCache();

                    // Perform login here.
                    InitAuthorization();

                    if (!AppApi.Auth)
                    {
                        throw new Exception("Failed to login");
                    }
                }

                // The thread is started after the lock is released; its load takes _sync itself. A
                // new Thread defaults to a foreground thread.
                Thread t = new Thread(InitThreadedWork);
                t.Start();
            }
            catch (Exception ex)
            {
                lock (_sync)
                {
                    AppLog.WriteError($"Failed to Initiate {nameof(AppApi)} for user: {AppConfig.User}. Error: {ex}",
                                       MODNAME);

                    AppApi.Auth = false;
                    AppApi.InitDone = false;
                    AppApi.InitStarted = false;
                }
            }
        }

        /// <summary>
        /// Synchronous init: authentication, the account check, the licence check and the
        /// product/login load all run on the caller's thread under the lock. The contact cache
        /// refresh that InitThreadedWork does is not done here. Any failure is logged and clears
        /// Auth, InitDone and InitStarted.
        /// </summary>
        public static void Init(bool force = false)
        {
            if (InitStarted && !force)
            {
                // recursive calls to Init can only be forced.
                return;
            }

            AppLog.WriteStatus($"AppApi.Init() called. Force={force} InitDone={InitDone}", MODNAME);

            try
            {
                lock (_sync)
                {
                    // Forcing works through the flush, which clears InitDone, so the check below
                    // falls through and a full reload runs even after a completed init.
                    if (force)
                    {
                        FlushApiCache();
                    }

                    // Without force, a completed init keeps its cache and returns; InitStarted is
                    // not touched on this path.
                    if (InitDone)
                    {
                        return;
                    }

                    InitStarted = true;
                    FlushApiCache();

                    var authResult = FaxInterface.Authenticate(AppConfig.User, AppConfig.Pass);
                    if (!authResult.Success)
                    {
                        Auth = false;
                        throw new FCException("Failed to Authenticate during AppApi.Init():" + authResult.ErrorString);
                    }

                    LoadAccountInfo();
                    if (Account == null)
                    {
                        Auth = false;
                        throw new FCException("Auth was found to be false in AppApi.Init()");
                    }

                    var authAcctResult = AppApi.Authenticate_WithAccount(AppConfig.User, AppConfig.Pass, Account); // Assert signing in with a valid Account.
                    if (authAcctResult == null)
                    {
                        Auth = false;
                        throw new FCException("Login was found to be null in AppApi.Init()");
                    }

                    Auth = true;

                    // AppLicenseCheck sets only Licensed, so an unlicensed account still goes on
                    // to load products and logins below.
                    AppLicenseCheck();

                    if (Auth)
                    {
                        LoadUsersAndProducts_NoFinalize();
                        InitDone = true;
                    }

                    InitStarted = false;
                }
            }
            catch (Exception ex)
            {
                AppLog.WriteError($"Failed to Initiate {nameof(AppApi)} for user: {AppConfig.User}. Error: {ex}",
                                   MODNAME);

                Auth = false;
                InitDone = false;
                InitStarted = false;
            }
        }

        /// <summary>
        /// Empties the cached data and clears Auth and InitDone. InitStarted and Licensed are left
        /// unchanged, so the init paths manage those themselves. Fresh lists are assigned rather
        /// than clearing the old ones, so a caller still holding the old list is not changed under
        /// it.
        /// </summary>
        public static void FlushApiCache()
        {
            AppLog.WriteStatus("AppApi.FlushApiCache() called.", MODNAME);
            Auth = false;
            Account = null;
            Products = new List<Product>();
            Logins = new List<LoginInfo>();
            Auth = false;
            InitDone = false;
        }

        /// <summary>
        /// Replaces Account only on a successful result. On an unsuccessful result Account keeps
        /// its prior value, and on an exception it is set to null. The init paths here flush first,
        /// so in those paths any failure leaves Account null.
        /// </summary>
        public static void LoadAccountInfo()
        {
            AppLog.WriteStatus($"{nameof(AppApi)}.{nameof(AppApi.LoadAccountInfo)}() called", MODNAME);

            try
            {
                var resp = FaxInterface.GetAccountInfo(AppConfig.User, AppConfig.Pass);
                if (resp.Success)
                {
                    var accountInfo = resp.Result;
                    Account = accountInfo;
                }
            }
            catch (Exception ex)
            {
                AppLog.WriteError(
                    $"Failed to load Account Info for user: {AppConfig.User}. Error: {ex}",
                    MODNAME);

                AppApi.Account = null;
            }
        }

        /// <summary>
        /// Looks up the job's product in the cached Products, so it fails until a load has run, and
        /// reads every job file from disk. With no default cover page it builds one request for all
        /// numbers; otherwise it builds one request per recipient with a merged cover page in
        /// front. Sending begins only if TryBeginApiSend allows it. Each API call is timed and
        /// logged, then summarised, and the total time is traced in finally, even on exceptions.
        /// </summary>
        public static ApiResult<string> SendFax(OsaDeviceSession sess, OsaFaxJob job)
        {
            var totalSw = Stopwatch.StartNew();
            var apiSw = new Stopwatch();
            double apiTotalMs = 0;
            int apiCalls = 0;
            int apiSucceeded = 0;
            int apiFailed = 0;
            long totalFileBytes = 0;
            try
            {
            AppLog.WriteStatus($"{nameof(AppApi)}.{nameof(AppApi.SendFax)}() called", MODNAME);
            List<string> cleanFaxNums = job.FaxNumbers.Select(i => StringHelper.StripNonNumeric(i)).ToList();
            Product product = AppApi.Products.FirstOrDefault(i => i.Id == job.ProductId);
            if (product == null)
            { 
                return new ApiResult<string>(false, $"Product with job's {nameof(job.ProductId)} not found: " + job.ProductId.ToString(), "");
            }

            var idmData = new Dictionary<string, string>();
            // Added only when the job names a user, with Guid.Empty meaning none. The same
            // dictionary goes with every SendFax call of this job.
            if (job.UserId != Guid.Empty)
            {
                idmData.Add("impersonateLoginId", job.UserId.ToString());
            }

            List<FileDetail> files = new List<FileDetail>();
            foreach (var fileRef in job.ToFilePaths())
            {
                // Each file is read whole into memory; a missing or unreadable file throws out of
                // SendFax before anything is sent.
                byte[] data = File.ReadAllBytes(fileRef);
                string fileName = Path.GetFileName(fileRef);
                files.Add(new FileDetail()
                {
                    FileContents = data,
                    Filename = fileName
                });
            }

            // A capacity of 1 fits the single-request case; the cover page branch grows the list
            // by one request per recipient.
            var sendDatas = new List<SendFaxData>(1);

            if (product.DefaultCoverPageId == Guid.Empty)
            {
                // For example, three numbers and two files become one SendFax call carrying all
                // three numbers and both files.
                sendDatas.Add(new SendFaxData(job.ToCleanFaxNums(), files));
            }
            else
            {
                apiSw.Restart();
                // Fetched once per job and reused for every recipient; a failure is logged and
                // counted, then returned before any send.
                var coverPageResult = ProfileInterface.GetFaxCoverPage(AppConfig.User, AppConfig.Pass, product.DefaultCoverPageId);
                apiSw.Stop();
                apiCalls++;
                apiTotalMs += apiSw.Elapsed.TotalMilliseconds;
                if (coverPageResult.Success) apiSucceeded++; else apiFailed++;
                OsaJobLifecycleLog.WriteApiCall(
                    job,
                    sess,
                    "GetFaxCoverPage",
                    apiSw.Elapsed.TotalMilliseconds,
                    coverPageResult.Success,
                    errorDetail: coverPageResult.Success
                        ? null
                        : coverPageResult.ErrorString);
                if (!coverPageResult.Success)
                {
                    return new ApiResult<string>(false, "Unable to retrieve product's default cover page: " + job.ProductId.ToString(), "");
                }

                var coverPage = coverPageResult.Result;

                // For example, three numbers give three requests, each holding [merged cover page,
                // file1, file2], logged as chunks 1 to 3 of 3.
                var cleanFaxNumbers = job.ToCleanFaxNums();
                var coverPageChunk = 0;
                foreach (var cleanFaxNumber in cleanFaxNumbers)
                {
                    coverPageChunk++;
                    CoverPageMergeData coverPageMergeData = new CoverPageMergeData()
                    {
                        { CoverPageMerges.Date, DateTime.Now.ToShortDateString() },
                        { CoverPageMerges.RecipientFaxNumber, cleanFaxNumber},
                        { CoverPageMerges.SenderFaxNumber, StringHelper.GetDisplayPhoneNumber(product.InboundNumber) },
                        { CoverPageMerges.Subject, job.Subject },
                        { CoverPageMerges.From, job.CoverPageFrom ?? ""}
                    };

                    // Set CoverPageMerges.To to the recipient name, not the number. Falls back to the number
                    // when no name is available for that recipient.
                    string recipientToValue = "";
                    if (job.RecipientNames != null && job.RecipientNames.TryGetValue(cleanFaxNumber, out var _recipientName))
                    {
                        recipientToValue = _recipientName ?? "";
                    }
                    if (string.IsNullOrWhiteSpace(recipientToValue))
                    {
                        recipientToValue = cleanFaxNumber;
                    }
                    coverPageMergeData.Add(CoverPageMerges.To, recipientToValue);

                    apiSw.Restart();
                    // Each recipient's merge works on its own clone of the fetched cover page.
                    FaxCoverPage clone = coverPage.Clone();
                    FileDetail mergedCoverPage = FaxCoverPageHelper.GetMergedCoverPage(clone, coverPageMergeData);
                    apiSw.Stop();
                    // The merge is always logged as successful and is not counted in apiCalls,
                    // apiTotalMs or the success/failure counts.
                    OsaJobLifecycleLog.WriteApiCall(
                        job,
                        sess,
                        "MergeCoverPage",
                        apiSw.Elapsed.TotalMilliseconds,
                        success: true,
                        chunk: coverPageChunk,
                        totalChunks: cleanFaxNumbers.Count,
                        requestBytes: mergedCoverPage?.FileContents?.Length);
                    // The merged cover page goes first, then the job's files. The file FileDetail
                    // objects are shared by all the per-recipient requests.
                    List<FileDetail> _files = new List<FileDetail>(files.Count + 1);
                    _files.Add(mergedCoverPage);
                    _files.AddRange(files);

                    sendDatas.Add(new SendFaxData(cleanFaxNumber, _files));
                }
            }

            // Checked after every request is built and before any SendFax call; a refusal returns
            // the "SEND_NOT_ALLOWED" error and sends nothing.
            if (!job.TryBeginApiSend(sess))
            {
                return new ApiResult<string>(false, "SEND_NOT_ALLOWED", "");
            }

            ApiResult<string> faxResult = null;
            int sendChunk = 0;
            foreach (SendFaxData sendData in sendDatas)
            {
                sendChunk++;
                // Sums the content lengths in this request, counting null contents as 0. For
                // example, a 12,000-byte cover page and a 50,000-byte file give 62,000.
                long requestBytes = sendData.FileDetails == null
                    ? 0
                    : sendData.FileDetails.Sum(i => i.FileContents == null ? 0 : i.FileContents.Length);

                apiSw.Restart();
                faxResult = FaxInterface.SendFax(AppConfig.User, AppConfig.Pass, product.Id,
                                                sendData.FaxNumbers, sendData.FileDetails,
                                                product.OutboundCSID,
                                                product.OutboundANI,
                                                DateTime.UtcNow,
                                                "Fine",
                                                job.Subject,
                                                product.FaxHeader,
                                                job.Reference ?? "",
                                                job.FeedbackEmail,
                                                idmData: idmData);
                apiSw.Stop();
                apiCalls++;
                apiTotalMs += apiSw.Elapsed.TotalMilliseconds;
                totalFileBytes += requestBytes;
                // A null result counts as a failure in both the counters and the lifecycle log.
                if (faxResult != null && faxResult.Success) apiSucceeded++; else apiFailed++;
                OsaJobLifecycleLog.WriteApiCall(
                    job,
                    sess,
                    "SendFax",
                    apiSw.Elapsed.TotalMilliseconds,
                    faxResult != null && faxResult.Success,
                    chunk: sendChunk,
                    totalChunks: sendDatas.Count,
                    requestBytes: requestBytes,
                    errorDetail: faxResult == null || faxResult.Success
                        ? null
                        : faxResult.ErrorString);
            }

            OsaJobLifecycleLog.WriteApiSummary(job, sess, apiTotalMs, apiCalls, apiSucceeded, apiFailed, totalFileBytes);

            // Only the last request's result is returned; earlier chunk outcomes appear only in
            // the lifecycle log and summary counts.
            return faxResult;
            }
            finally
            {
                // job?.JobId keeps this trace line from throwing when job is null.
                Trace.WriteLine($"{nameof(AppApi)}.{nameof(SendFax)}: took {totalSw.Elapsed.TotalMilliseconds:n1}ms. JobId: {job?.JobId}");
            }
        }

        /// <summary>
        /// Pairs the recipient numbers of one SendFax call with the files it carries. The
        /// single-number constructor serves the per-recipient cover page requests, and the list
        /// constructor serves the one shared request.
        /// </summary>
        private class SendFaxData
        {
            public List<string> FaxNumbers;
            public List<FileDetail> FileDetails;

            public SendFaxData(string faxNumber, List<FileDetail> filesToSend)
            {
                this.FaxNumbers = new List<string>() { faxNumber };
                this.FileDetails = filesToSend;
            }
            public SendFaxData(List<string> faxNumbers, List<FileDetail> filesToSend)
            {
                this.FaxNumbers = faxNumbers;
                this.FileDetails = filesToSend;
            }
        }

        /// <summary>
        /// Returns the LoginInfo only when the credentials authenticate, the login info loads, and
        /// the login has an Account ACL whose UserRoleLevel is at or above assertUserLevel in the
        /// enum's ordering, optionally on the given account; otherwise it returns null. For
        /// example, with the default Admin level and account A, an Admin ACL on A passes, an Admin
        /// ACL on another account fails, and Product ACLs never count.
        /// </summary>
        public static LoginInfo Authenticate_WithAccount(string user, string pass, Guid? assertAccount = null, UserRoleLevel assertUserLevel = UserRoleLevel.Admin)
        {
            AppLog.WriteStatus($"{nameof(AppApi)}.{nameof(AppApi.Authenticate_WithAccount)}() called", MODNAME);
            var resultAuth = FaxInterface.Authenticate(user, pass);
            if (!resultAuth.Success)
            {
                AppLog.WriteError(
                    "Failed to Authenticate user: " + user,
                    MODNAME);
                return null;
            }

            var resultLoginInfo = FaxInterface.GetLoginInfo(user, pass);
            if (!resultLoginInfo.Success)
            {
                AppLog.WriteError(
                    $"Failed to GetLoginInfo for user: {user}. Error Message: {resultLoginInfo.ErrorString}",
                    MODNAME);
                return null;
            }

            var acls = resultLoginInfo.Result.AclList.Where(i => i.ACLType == ACLType.Account
                                                                && i.UserRoleLevel >= assertUserLevel).ToList();
            // A null assertAccount accepts a qualifying ACL on any account.
            if (assertAccount != null)
            {
                acls = acls.Where(i => i.EntityId == assertAccount.Value).ToList();
            }

            if (acls.Count > 0)
            {
                return resultLoginInfo.Result;
            }

            return null;
        }

        /// <summary>
        /// A null AccountInfo passes a null ID, which lets any account with a qualifying ACL pass.
        /// </summary>
        public static LoginInfo Authenticate_WithAccount(string user, string pass, AccountInfo assertAccount, UserRoleLevel assertUserLevel = UserRoleLevel.Admin)
        {
            return AppApi.Authenticate_WithAccount(user, pass, assertAccount?.AccountId, assertUserLevel);
        }

        /// <summary>
        /// Same checks as Authenticate_WithAccount, but against Product ACLs, optionally for one
        /// product ID.
        /// </summary>
        public static LoginInfo Authenticate_WithProduct(string user, string pass, Guid? assertProduct = null, UserRoleLevel assertUserLevel = UserRoleLevel.Admin)
        {
            AppLog.WriteStatus($"{nameof(AppApi)}.{nameof(AppApi.Authenticate_WithProduct)}() called", MODNAME);
            var resultAuth = FaxInterface.Authenticate(user, pass);
            if (!resultAuth.Success)
            {
                AppLog.WriteError(
                    "Failed to Authenticate user: " + user,
                    MODNAME);
                return null;
            }

            var resultLoginInfo = FaxInterface.GetLoginInfo(user, pass);
            if (!resultLoginInfo.Success)
            {
                AppLog.WriteError(
                    $"Failed to GetLoginInfo for user: {user}. Error Message: {resultLoginInfo.ErrorString}",
                    MODNAME);
                return null;
            }

            var acls = resultLoginInfo.Result.AclList.Where(i => i.ACLType == ACLType.Product
                                                                && i.UserRoleLevel >= assertUserLevel).ToList();
            if (assertProduct != null)
            {
                acls = acls.Where(i => i.EntityId == assertProduct.Value).ToList();
            }

            if (acls.Count > 0)
            {
                return resultLoginInfo.Result;
            }

            return null;
        }
        /// <summary>
        /// A null Product passes a null ID, which lets any product with a qualifying ACL pass.
        /// </summary>
        public static LoginInfo Authenticate_WithProduct(string user, string pass, Product assertProduct, UserRoleLevel assertUserLevel = UserRoleLevel.Admin)
        {
            return AppApi.Authenticate_WithProduct(user, pass, assertProduct?.Id, assertUserLevel);
        }

        /// <summary>
        /// Sets Licensed true only when the state is authenticated with an account and the licence
        /// check reports true for both listed modules. Every other outcome, including an exception,
        /// sets it false, and all outcomes except the early return write an error that names the
        /// reason. Nothing is rethrown.
        /// </summary>
        public static void AppLicenseCheck()
        {
            string err = null;
            try
            {
                // Exits without logging, since nothing can be checked without a session; Licensed
                // is still forced to false.
                if (AppApi.Account == null
                    || !AppApi.Auth)
                {
                    AppApi.Licensed = false;
                    return;
                }

                var modules = new List<string>() {
                        "Asparagus",
                        "MFP"
                    };

                var resp = SetupInterface.LicenseCheck(AppConfig.User, AppConfig.Pass,
                                                            "SharpOSA", modules);
                if (resp == null)
                {
                    err = "Api Error. SetupInterface.LicenseCheck returned a null ApiResult";
                }
                else if (!resp.Success)
                {
                    err = "Api Error. SetupInterface.LicenseCheck failed. " + resp.ErrorString;
                }
                else if (resp.Result == null)
                {
                    err = "Api Error. SetupInterface.LicenseCheck returned a successful ApiResult, but its Result was null.";
                }
                else
                {
                    List<string> licensedFailure = new List<string>(modules.Count);
                    foreach (string module in modules)
                    {
                        // A missing key counts as unlicensed. For example, {Asparagus: true, MFP:
                        // false} gives "...for module: MFP.", and two failures give "...for
                        // modules: Asparagus, MFP.".
                        if (!resp.Result.TryGetValue(module, out bool isLicensed) || !isLicensed)
                        {
                            licensedFailure.Add(module);
                        }
                    }
                    if (licensedFailure.Count <= 0)
                    {
                        AppApi.Licensed = true;
                        return;
                    }
                    else
                    {
                        err = "License Error. Failed the license check for module";
                        if (licensedFailure.Count == 1)
                        {
                            err += ": " + licensedFailure[0] + ".";
                        }
                        else
                        {
                            err += "s: " + string.Join(", ", licensedFailure) + ".";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Keeps the message and the full exception text, so the caught failure reaches the
                // error log below.
                err = ex.Message + Environment.NewLine + ex.ToString();
            }

            // Logs under the AppConfig name and the HasValidLicense member name, not MODNAME.
            AppLog.WriteError($"{nameof(AppConfig)}.{nameof(AppConfig.HasValidLicense)} failed. " + err, nameof(AppConfig));

            AppApi.Licensed = false;
        }
        /// <summary>
        /// Only checks that the credentials authenticate, with no ACL or role check, unlike the
        /// Authenticate_With methods. Any exception is logged and gives false.
        /// </summary>
        public static bool IsValidLogin(string user, string pass)
        {
            try
            {
                var result = FaxInterface.Authenticate(user, pass);
                return result.Success;
            }
            catch (Exception ex)
            {
                AppLog.WriteError(ex.ToString(), MODNAME);
            }

            return false;
        }
    }
}
