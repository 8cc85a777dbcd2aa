using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using WF.SDK.Common;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using ZaltaVel.OSA.App.Cache.Updater;
using System.Threading;
using System.IO;

namespace ZaltaVel.OSA.App
{
    public class Program
    {

        public static void Main(string[] args)
        {
            // Initizalize SDK
            Init();

            CreateHostBuilder(args).Build().Run();
        }

        public static bool IsInitInProgress()
        {
            return AppConfig.InitLoading || AppApi.InitLoading;
        }

        /// <summary>
        /// Runs off the startup thread, so Kestrel starts serving while config loading and the API
        /// login are still going.
        /// </summary>
        private static void Init_Threaded()
        {
            // Try to give init_threaded more threads to use
            Thread.Sleep(1000);

            string path;
            try
            {
                // If config loading throws, the exception goes to error.out in the log folder, or
                // in the bin folder when the admin config can't be read. Startup then carries on.
                AppConfig.Init(false);
            }
            catch (Exception ex)
            {
                try
                {
                    AppAdminConfig aaConfig = new AppAdminConfig();
                    string logFolder = aaConfig.GetFullPath(aaConfig.LogFolder);

                    path = Path.Combine(logFolder, "error.out");
                }
                catch
                {
                    // AppAdminConfig didn't/couldn't initialize. Just default to the bin folder.
                    string binFolder = AppAdminConfig.BinFolder;
                    path = Path.Combine(binFolder, "error.out");
                } 

                File.WriteAllText(path, $"Failed AppConfig.Init: {ex}");
            }

            try
            {
                // Cleanup failures are swallowed so they cannot stop the API initialization below.
                AppCleanup.Init();
            }
            catch { }

            int attempts = 0;

            // The wait grows by 250 ms per try for tries 1–10 (250, 500 … 2500 ms). After that the
            // increment doubles each try: 2750, 3250, 4250, 6250 ms, up to about 514 s before try
            // 21 fails.
            const int STARTING_SLEEP_BETWEEN_RETRIES_IN_MS = 250;
            const int RETRIES_BEFORE_SLEEP_INCREASE = 10;
            const int INCREASE_IN_MS = 250;

            int sleepBetweenRetriesInMs = STARTING_SLEEP_BETWEEN_RETRIES_IN_MS;
            int sleepIncreaseInMs = INCREASE_IN_MS;

            AppLog.WriteInfo("Program.Init: Api initialization starting.");

            while (true)
            {
                // The API OAUTH was causing the HTTP endpoint to be slow to respond,
                // which caused the F/W updater to give up and say the F/W update failed.
                // So the initialization of this part has been delayed until after
                // we ensure HTTP service is running, which allow the F/W update to
                // immediately respond as soon as the HTTP service starts running.
                // This also allows the OSA app to be alive while waiting for the
                // API to initialize.

                try
                {


                    AppApi.Setup();

                    AppConfig.AdminConfig.UpdatePassword();

                    // Login is tried only when both admin user and password are set. Otherwise the
                    // loop ends at once, as a success.
                    if (AppConfig.AdminConfig.User != null && AppConfig.AdminConfig.User.Length > 0 &&
                        AppConfig.AdminConfig.Pass != null && AppConfig.AdminConfig.Pass.Length > 0 )
                    {
                        AppApi.InitThreaded(false);

                        if (!AppApi.Auth)
                        {
                            // A login that returns without throwing but leaves Auth false still
                            // counts as a failed try.
                            throw new Exception("Failed to authenticate.");
                        }
                    }

                    break; // we're done if we didn't throw
                }
                catch (Exception ex)
                {

                    // The 22nd failure ends the loop without sleeping. The updater below still
                    // starts.
                    if (++attempts > 21)
                    {
                        AppLog.WriteError($"Program.Init: AppApi initialization failed; max tries exceeded. Log in to the admin configuration webpage to fix this issue. Error: {ex}");
                        break;
                    }
                    else
                    {
                        AppLog.WriteWarn($"Program.Init: AppApi initialization failed (try #: {attempts}). Error: {ex}");

                        Thread.Sleep(sleepBetweenRetriesInMs);

                        if (attempts > RETRIES_BEFORE_SLEEP_INCREASE)
                        {
                            sleepIncreaseInMs *= 2;
                        }

                        sleepBetweenRetriesInMs += sleepIncreaseInMs;
                    }
                }
            }

            AppLog.WriteInfo("Program.Init: Api initialization complete.");

            // Reached whether the retry loop succeeded or gave up.
            CacheUpdater.StartUpdater();
        }

        public static void Init()
        {
            var threadedInit = new System.Threading.Thread(Init_Threaded);
            // A background thread does not keep the process alive at shutdown.
            threadedInit.IsBackground = true;
            threadedInit.Start();
        }

        /// <summary>
        /// Rejects a null or empty list, any blank entry, and the literal "{url}" in any letter
        /// case.
        /// </summary>
        private static bool AreUrlsValid()
        {
            List<string> urls = AppConfig.Urls;

            if (urls == null || urls.Count < 1)
            {
                return false;
            }

            foreach (string url in urls)
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    return false;
                }

                if (url.ToLower() == "{url}")
                {
                    return false;
                }
            }

            return true;
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            if (!AreUrlsValid())
            {
                // Thrown before the host is built, so nothing starts listening on an unusable URL
                // list.
                throw new Exception("The AdminConfig.xml is invalid. Its Urls are not valid.");
            }

            return Host.CreateDefaultBuilder(args)
            .ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder.UseStartup<Startup>();
                webBuilder.UseUrls(string.Join(';', AppConfig.Urls));

                if (AppConfig.UseHttps)
                {
                    // This workaround allows us to get the certificate by the subject name of the certificate.
                    webBuilder.ConfigureKestrel(serverOptions =>
                    {
                        serverOptions.ConfigureHttpsDefaults(listenOptions =>
                        {
                            // Only TLS 1.2 is offered.
                            listenOptions.SslProtocols = SslProtocols.Tls12;
                            // The certificate is looked up by subject name in LocalMachine\My.
                            // allowInvalid lets it load even if it fails validation.
                            listenOptions.ServerCertificate = CertificateLoader.LoadFromStoreCert(AppConfig.HttpsCertName, "My", StoreLocation.LocalMachine, allowInvalid: true);
                        });
                    });
                }
            })

            .UseWindowsService(options =>
            {
                options.ServiceName = "ZaltaVel OSA App"; // Note: this is how this is referenced in SC.EXE
            });
        }
    }
}
