/*
 * Keeps a list of install records, each a base path plus an install time, in the registry and
 * reads it back. GetAllRegistryInstalls turns each numbered subkey into a record through
 * CreateRegistryInstall and drops any subkey that cannot be turned into one.
 * PutAllRegistryInstalls deletes every existing subkey, then rewrites the filtered, de-duplicated
 * records as subkeys "1" to "n", newest first. Backslash paths are split into segments and walked
 * down from HKLM one segment at a time. GetOrCreateKey creates any missing segment and returns an
 * open writable key that the caller must dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace ZaltaVel.Setup
{

    /// <summary>
    /// Reads and writes install records kept as numbered subkeys of
    /// HKLM\SOFTWARE\ZaltaVelOSA\Install. Every key access requires administrator rights.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Set after the first successful probe and never reset, so later calls skip the probe; a
        /// failed probe is not remembered and is retried on the next call.
        /// </summary>
        private static bool _isAdmin = false;

        public static readonly string[] REGISTRY_ZALTAVEL_INSTALL_PATH = new string[]{"SOFTWARE","ZaltaVelOSA","Install"};

        public static List<RegistryInstall> GetAllRegistryInstalls()
        {

            if (!IsRunningAsAdmin())
                throw new Exception("You must run this program as an Administrator");
            
            // Checking first keeps a plain read from creating the Install key through
            // GetOrCreateKey.
            if (!RegPathExists(RegistryHelper.REGISTRY_ZALTAVEL_INSTALL_PATH))
                return new List<RegistryInstall>();

             List<RegistryInstall> results = new List<RegistryInstall>();

           using (var key = GetOrCreateKey(RegistryHelper.REGISTRY_ZALTAVEL_INSTALL_PATH))
            {
                
                foreach (var t in key.GetSubKeyNames())
                {

                    using (var subKey = key.OpenSubKey(t))
                    {
                        // Null here means BasePath was missing or InstallUTC did not parse; a
                        // value of a non-string kind throws instead and ends the whole read.
                        var row = CreateRegistryInstall(subKey);
                        if(row != null)
                            results.Add(row);
                    }
                
                }            
            
            
            }
             
            return results;



        }

        public static bool PutAllRegistryInstalls(List<RegistryInstall> allRegistryInstalls)
        {

            // Deletion goes through GetOrCreateKey, so this also fails without admin rights and
            // leaves the Install key in place.
            DeleteAllRegistryInstalls();
            // Makes sure the Install key exists even when the list is empty; the returned handle
            // is closed at once.
            GetOrCreateKey(REGISTRY_ZALTAVEL_INSTALL_PATH).Dispose();

            // Invalid paths are dropped before de-duplication, so an invalid newer record cannot
            // hide a valid older one with the same path.
            allRegistryInstalls = allRegistryInstalls.Where(i => i.IsValidBasePath).ToList();
            allRegistryInstalls = allRegistryInstalls.OrderByDescending(i => i.InstallUTC).ToList();

            List<RegistryInstall> allRegistryInstallsFiltered = new List<RegistryInstall>();
            foreach (var act in allRegistryInstalls)
              {
                  // Paths are compared in lower case and the list is sorted newest first, so the
                  // first record seen for a path wins: of "C:\App" installed later and "c:\app"
                  // installed earlier, only "C:\App" is kept.
                  if (!allRegistryInstallsFiltered.Select(i => i.BasePath.ToLower()).ToList().Contains(act.BasePath.ToLower()))
                  {
                      allRegistryInstallsFiltered.Add(act);
                  }
              }
              allRegistryInstalls = allRegistryInstallsFiltered;

            allRegistryInstalls = allRegistryInstalls.OrderByDescending(i => i.InstallUTC).ToList();
            for (int row = 0; row < allRegistryInstalls.Count; row++)
            {
                // Subkey names count from one, so the newest record is written to subkey "1".
                string num = (row + 1).ToString();

                var pth = new List<string>();
                pth.AddRange(REGISTRY_ZALTAVEL_INSTALL_PATH);
                pth.Add(num);

                using (var subKey = GetOrCreateKey(pth.ToArray()))
                allRegistryInstalls[row].GetKeyValuePairs()
                    .ToList().ForEach(j =>
                        {
                            subKey.SetValue(j.Key, j.Value);
                        });
                
            }
            return true;
        }

        /// <summary>
        /// Removes each subkey together with everything below it; values stored directly on the
        /// Install key are left alone.
        /// </summary>
        private static bool DeleteAllRegistryInstalls()
        {

            using (var key = GetOrCreateKey(REGISTRY_ZALTAVEL_INSTALL_PATH))
            {
                
                foreach (var t in key.GetSubKeyNames())
                {
                        key.DeleteSubKeyTree(t);
                }

       
            }

            return true;
        }

        /// <summary>
        /// Treats being able to open HKLM's Winlogon key for writing, in the view native to the OS,
        /// as proof of administrator rights; any exception counts as not being admin.
        /// </summary>
        public static bool IsRunningAsAdmin()
        {
            if (_isAdmin)
                return true;

            RegistryKey key = null;

            string registryKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon\";
            try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }

                key = key.OpenSubKey(registryKey, true);

                var result = key != null;
                if (key != null)
                    _isAdmin = true;
                return result;
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (key != null)
                {
                    key.Dispose();
                }
            }

        }

        public static string ReadKey(string keyValue, string keyPath)
        {
            // A leading or trailing backslash gives an empty segment, which matches no subkey
            // name, so such a path reads as missing and null is returned.
            return ReadKey(keyValue, keyPath.Split(new char[]{'\\'}));
        }

        /// <summary>
        /// Returns null when the path is missing and an empty string when the key exists without
        /// that value; a value that is not a string makes the cast throw.
        /// </summary>
        public static string ReadKey(string keyValue, string[] keyPath)
        {
            if (!RegPathExists(keyPath))
                return null;

            // Goes through GetOrCreateKey, so it throws without admin rights even though the path
            // exists.
            using (var key = GetOrCreateKey(keyPath))
            return (string)key.GetValue(keyValue, string.Empty);

        }
        public static bool RegPathExists(string keyPath)
        {
            return RegPathExists(keyPath.Split(new char[] { '\\' }));
        }
        /// <summary>
        /// Walks down from HKLM one segment at a time. Segment names are compared ignoring case, as
        /// Windows does (Mono's registry returns them in lower case).
        /// </summary>
        private static bool RegPathExists(string[] keyPath)
        {

            RegistryKey curKey = Registry.LocalMachine;
            for (int i = 0; i < keyPath.Length; i++)
            {
                string nextKey = keyPath[i];
                    
                if (!curKey.GetSubKeyNames().Contains(nextKey, StringComparer.OrdinalIgnoreCase))
                {
                    // An intermediate key opened on the way down is not left open.
                    if (curKey != Registry.LocalMachine) curKey.Dispose();
                    return false;
                }

                // Each parent is closed once its child is open, so only one key is held at a time
                // on the way down.
                var prevKey = curKey;
                curKey = curKey.OpenSubKey(nextKey);
                if (curKey == null)
                    return false;
                prevKey.Dispose();
            }

            if (curKey != Registry.LocalMachine) curKey.Dispose();

            return true;
        }

        public static RegistryKey GetOrCreateKey(string keyPath)
        {
            return GetOrCreateKey(keyPath.Split(new char[] { '\\' }));
        }
        /// <summary>
        /// With an empty array the loop never runs and Registry.LocalMachine itself is returned.
        /// </summary>
        private static RegistryKey GetOrCreateKey(string[] fullKeyPathElements)
        {

            if (!IsRunningAsAdmin())
                throw new Exception("Not an Admin to interact with the Registry");

            RegistryKey curKey = Registry.LocalMachine;
            for (int i = 0; i < fullKeyPathElements.Length; i++)
            {
                string nextKey = fullKeyPathElements[i];

                RegistryKey regKey;
                // An existing segment is opened with the caller's spelling; it is created only
                // when no name matches ignoring case, so an existing key keeps its own casing.
                if (!curKey.GetSubKeyNames().Contains(nextKey, StringComparer.OrdinalIgnoreCase))
                {
                    regKey = curKey.CreateSubKey(nextKey, true);
                }
                else
                {
                    regKey = curKey.OpenSubKey(nextKey, true);
                }
                if (regKey == null)
                    throw new Exception("Next Key " + nextKey + " not created");

                var prevKey = curKey;
                curKey = regKey;
                prevKey.Dispose();
            }


            return curKey;
        }

        /// <summary>
        /// Only string and expandable-string values are accepted. Any other kind throws
        /// NotSupportedException before the try block, so the exception is not caught here and
        /// reaches the caller.
        /// </summary>
        private static RegistryInstall CreateRegistryInstall(RegistryKey key)
        {
            var valueNames = key.GetValueNames();

            Dictionary<string, string> d = new Dictionary<string, string>();

            foreach (var sValueName in valueNames)
            {
                var v = key.GetValue(sValueName);
                var vKind = key.GetValueKind(sValueName);
                switch (vKind)
                {
                    case RegistryValueKind.String:
                    case RegistryValueKind.ExpandString:
                        {
                            d.Add(sValueName, (string)v);

                            break;
                        }
                    case RegistryValueKind.None:
                    case RegistryValueKind.Unknown:
                    case RegistryValueKind.Binary:
                    case RegistryValueKind.DWord:
                    case RegistryValueKind.MultiString:
                    case RegistryValueKind.QWord:
                    default:
                        throw new NotSupportedException();
                }
            }

            try
            {
                // This is the fallback when InstallUTC is absent: the current UTC time at minute
                // precision, formatted and later parsed with the current culture.
                string installUTC = DateTime.UtcNow.ToShortDateString() + " " + DateTime.UtcNow.ToShortTimeString();
                try
                {
                    // A missing InstallUTC throws KeyNotFoundException, which is swallowed, so the
                    // fallback time stays.
                    installUTC = d["InstallUTC"];
                }
                catch
                {
                }
                // A missing BasePath throws here, and the outer catch turns that into null.
                string basePath = d["BasePath"];
                return new RegistryInstall()
                {
                    BasePath = basePath,
                    InstallUTC = DateTime.Parse(installUTC)
                };
            }
            catch
            {
                // Also reached when the stored or fallback time cannot be parsed by
                // DateTime.Parse.
                return null;
            }
        }
    }
}
