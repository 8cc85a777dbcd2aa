/*
 * Fills in a CftInstall from an install folder. Create sets BasePath, and only when the install is
 * valid and has a service does discovery run. Discovery reads the service executable's product
 * version and creation time, and picks the Windows service whose registry ImagePath contains the
 * service folder. It then applies values from an adminconfig.xml file through a table of XPath
 * setters. CheckAnyConnectionString separately tests a connection string for a given data access
 * type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace ZaltaVel.Setup
{
    public static class DiscoveryHelper
    {
        /// <summary>
        /// Each XPath maps to a setter, and a node missing from the XML leaves that property
        /// unchanged. Port goes through int.Parse, so non-numeric text throws out of GetConfigData.
        /// </summary>
        private static readonly Dictionary<string, Action<CftInstall, string>> _xmlConfigPaths = new Dictionary<string, Action<CftInstall, string>>
        {
            {
                "//AppAdminConfig/Port",
                (install, i) => install.Port = int.Parse(i)
            },
            {
                "//AppAdminConfig/LogFolder",
                (install, i) => install.LogFolder = i
            },
            {
                "//AppAdminConfig/TempFolder",
                (install, i) => install.WorkingFolder = i
            }
        };

        public static CftInstall Create(RegistryInstall install)
        {
            CftInstall retval = Create(install.BasePath);
            // This runs after discovery, so the registry's InstallUTC replaces the executable
            // creation time set in DiscoverServiceInfo.
            retval.InstallUTC = install.InstallUTC;
            return retval;
        }

        public static CftInstall Create(string basePath)
        {
            CftInstall retval = new CftInstall
            {
                BasePath = basePath
            };
            // An invalid install comes back with only BasePath set.
            if (!retval.IsValid)
            {
                return retval;
            }
            DiscoverServiceInfo(retval);
            return retval;
        }

        /// <summary>
        /// Determines if the connection string can be parsed and is valid for the specified database type
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="dalType"></param>
        /// <returns></returns>
        public static bool CheckAnyConnectionString(string connStr, string dalType)
        {
            bool retval = false;
            if (string.IsNullOrEmpty(connStr))
            {
                return retval;
            }
            // Only "SQL" can yield true, when TestConnection returns null; "File" and any other
            // type give false.
            switch (dalType)
            {
                case "File":
                    break;
                case "SQL":
                    retval = SqlHelper.TestConnection(connStr) == null;
                    break;
            }
            return retval;
        }

        private static void DiscoverServiceInfo(CftInstall install)
        {
            if (install.HasService)
            {
                // Only the first entry of ServerFolders is searched.
                string serviceFolder = Path.Combine(install.BasePath, SetupInfo.ServerFolders[0]);

                var folder = new DirectoryInfo(serviceFolder);
                FileInfo[] files = folder.GetFiles();
                // First throws if no file name contains ".exe"; a name such as "x.exe.config" also
                // matches.
                FileInfo serviceExe = files.First(i => i.Name.Contains(".exe"));
                install.ServiceVersion = GetVersion(serviceExe);

                install.InstallUTC = serviceExe.CreationTimeUtc;

                var services = SvcHelper.FindAllServices("PrireNia Secure Cloud Fax OSA App", "");
                foreach (var svc in services)
                {
                    // The first service whose ImagePath contains the folder wins; with no match,
                    // ServiceName stays as it was.
                    if (RegistryHelper.ReadKey("ImagePath", "SYSTEM\\CurrentControlSet\\Services\\" + svc.ServiceName).Contains(serviceFolder))
                    {
                        install.ServiceName = svc.ServiceName;
                        break;
                    }
                }
                services.ForEach(i => i.Dispose());

                // The match is a case-insensitive substring; without the file, the config-driven
                // properties keep their defaults.
                FileInfo configPath = files.FirstOrDefault(i => i.Name.ToLower().Contains("adminconfig.xml"));
                if (configPath == null)
                {
                    return;
                }
                GetConfigData(install, configPath);
            }
        }

        private static void GetConfigData(CftInstall install, FileInfo configPath)
        {
            var config = new XmlDocument();
            config.Load(configPath.FullName);

            foreach (var xp in _xmlConfigPaths)
            {
                var node = config.SelectSingleNode(xp.Key);
                if (node != null)
                {
                    string xmlValue = node.InnerText;
                    xp.Value(install, xmlValue);
                }
            }
        }

        private static CftVersion GetVersion(FileInfo executablePath)
        {
            return CftVersion.ParseVersion(System.Diagnostics.FileVersionInfo.GetVersionInfo(executablePath.FullName));
        }
    }
}
