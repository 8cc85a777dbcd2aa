using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// Process-wide settings. AdminConfig.xml (beside the entry assembly) is loaded on first use,
    /// because Program reads Urls before the threaded Init runs. The plain settings read through
    /// to AdminConfig, so a change made there (e.g. by the admin login) is seen at once.
    /// </summary>
    public static class AppConfig
    {
        private static readonly object _sync = new object();
        private static AppAdminConfig _adminConfig;
        private static string _fullLogPath;
        private static string _fullTempPath;
        private static string _processName;

        public static AppAdminConfig AdminConfig
        {
            get
            {
                if (_adminConfig == null)
                {
                    lock (_sync)
                    {
                        if (_adminConfig == null)
                        {
                            _adminConfig = new AppAdminConfig().Load();
                        }
                    }
                }
                return _adminConfig;
            }
        }

        /// <summary>True while Init runs.</summary>
        public static bool InitLoading { get; private set; }

        /// <summary>
        /// Loads AdminConfig.xml when it isn't loaded yet (or again when force is set), creates the
        /// Log and Temp folders and sets FullLogPath and FullTempPath. Throws when a folder can't
        /// be created.
        /// </summary>
        public static void Init(bool force = false)
        {
            lock (_sync)
            {
                InitLoading = true;
                try
                {
                    if (force || _adminConfig == null)
                    {
                        _adminConfig = new AppAdminConfig().Load();
                    }

                    var logPath = AdminConfig.GetFullPath(AdminConfig.LogFolder);
                    var tempPath = AdminConfig.GetFullPath(AdminConfig.TempFolder);
                    Directory.CreateDirectory(logPath);
                    Directory.CreateDirectory(tempPath);
                    _fullLogPath = logPath;
                    _fullTempPath = tempPath;
                }
                finally
                {
                    InitLoading = false;
                }
            }
        }

        /// <summary>The Log folder; before Init, the path Init will use.</summary>
        public static string FullLogPath => _fullLogPath ?? AdminConfig.GetFullPath(AdminConfig.LogFolder);

        /// <summary>The Temp folder; before Init, the path Init will use.</summary>
        public static string FullTempPath => _fullTempPath ?? AdminConfig.GetFullPath(AdminConfig.TempFolder);

        public static string User => AdminConfig.User;
        public static string Pass => AdminConfig.Pass;
        public static string ApiEndpoint => AdminConfig.ApiEndpoint;
        public static string Encoding => AdminConfig.Encoding;

        public static string DefaultFax => AdminConfig.DefaultFax;
        public static string DefaultSubject => AdminConfig.DefaultSubject;
        public static string DefaultCoverPageFrom => AdminConfig.DefaultCoverPageFrom;
        public static string DefaultEmail => AdminConfig.DefaultEmail;
        public static string DefaultReference => AdminConfig.DefaultReference;

        public static List<string> Urls => AdminConfig.Urls;
        public static bool UseHttps => AdminConfig.UseHttps;
        public static string HttpsCertName => AdminConfig.HttpsCertName;

        public static bool HasValidLicense => AppApi.Licensed;

        public static string WindowsUserName => Environment.UserName;
        public static string LocalHostName => Environment.MachineName;
        public static string ProcessName
        {
            get
            {
                if (_processName == null)
                {
                    try { _processName = Process.GetCurrentProcess().ProcessName; }
                    catch { _processName = ""; }
                }
                return _processName;
            }
        }
    }
}
