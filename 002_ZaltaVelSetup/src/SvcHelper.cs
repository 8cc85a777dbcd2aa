using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Management;


namespace ZaltaVel.Setup
{
    /// <summary>
    /// Static helpers for the setup wizard: check account credentials, create and delete services
    /// through sc.exe, query services, and find processes running from a folder.
    /// </summary>
    public static class SvcHelper
    {
        /*
         * https://msdn.microsoft.com/en-us/library/cc723934.aspx
         * 
         * The "sc create" command "creates" a new service entry in the registry and in the service control manager database. 
         * Parameters
              Parameter type	Syntax	
              Syntax	sc [ServerName] create [ServiceName] binPath= <ServicePath> [start= <StartOptions>]
              ServerName	\\ServerName  
              ServiceName	Service name
              ServicePath	Service path
              StartOptions	Service start option
              Remarks
              Be sure to put a space between “=” and the text you specify for each option.
              Examples
              Create the service
              sc create AppReadiness binpath= "%systemroot%\system32\svchost.exe -k AppReadiness"
         */
        public static bool CheckUserCreds(string userName, string password)
        {
            // Returns true only if the domain or the local machine accepts the credentials. An
            // exception from either check counts as not valid and is never thrown to the caller.
            bool valid = false;

            
            try
            {
                //check domain first
                if (!valid)
                {
                    using (PrincipalContext pc = new PrincipalContext(ContextType.Domain))
                    {
                        // validate the credentials
                        valid = pc.ValidateCredentials(userName, password);
                    }
                }
            }
            catch
            {
                valid = false;
            }

            try
            {
                //check domain first, that way it will check localhost if not match is found on domain (incase domain bind fails)
                if (!valid)
                {
                    // This runs only when the domain check did not succeed, which includes the
                    // domain bind throwing. A local account is therefore still checked when the
                    // domain is unreachable.
                    using (PrincipalContext pc = new PrincipalContext(ContextType.Machine))
                    {
                        // validate the credentials
                        valid = pc.ValidateCredentials(userName, password);
                    }
                }
            }
            catch
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Every value is passed to sc.exe as one quoted argument, so any value that contains a
        /// quote is rejected before anything runs. The executable path is stored in quotes, so a
        /// path with spaces stays one program. The service is created with start=
        /// auto. Success is recognised only by "createservice success" in sc output. Any other
        /// output is returned as a failed result that carries that text.
        /// </summary>
        public static CftResult<bool> ServiceCreate(string serviceName, string executablePath, string displayName, string userName, string password, string hostname = "")
        {
            string cmd = "";

            if (ContainsQuote(serviceName, executablePath, displayName, userName, password, hostname))
            {
                return new CftResult<bool>(false, new ArgumentException("Values must not contain double quotes."));
            }

            if (!string.IsNullOrEmpty(hostname))
            {
                //sc \\ServerName create snort binPath= "C:\Snort\bin\snort.exe /service /config=C:\Snort\etc\snort.conf" DisplayName= "snort" start= disabled
                hostname  = @"\\" + hostname.Replace("\\", "");

                // sc.exe needs a space after each "option=", so keep the "binPath= " spacing.
                cmd = QuoteArgument(hostname) +
                    "  create  " + QuoteArgument(serviceName) +
                    "  binPath= " + QuoteArgument("\"" + executablePath + "\"") +
                    "  obj= " + QuoteArgument(userName) + "  password= " + QuoteArgument(password) +
                    "  DisplayName= " + QuoteArgument(displayName) + "  start= auto";
            }
            else
            {
                cmd = "create  " + QuoteArgument(serviceName) +
                "  binPath= " + QuoteArgument("\"" + executablePath + "\"") +
                "  obj= " + QuoteArgument(userName) + "  password= " + QuoteArgument(password) +
                "  DisplayName= " + QuoteArgument(displayName) + "  start= auto";
            }

            try
            {
                
                string result = RunScCommand(cmd);
                // Line breaks are removed and the text is lowercased, so the success check does
                // not depend on case or line layout. A failure message is reported as a single
                // line.
                result = result.Replace("\r\n", "");

                if(result.ToLower().Contains("createservice success"))
                {
                    return new CftResult<bool>(true);
                }
                else
                {
                    return new CftResult<bool>(false, new Exception(result));
                }
            }
            catch (Exception ex)
            {
                return new CftResult<bool>(false, ex);
            }
        }

        /// <summary>
        /// Uses the same quote rule and host handling as ServiceCreate. It succeeds only when sc
        /// output contains "deleteservice success".
        /// </summary>
        public static CftResult<bool> ServiceDelete(string serviceName, string hostname = "")
        {
            string cmd = "";

            if (ContainsQuote(serviceName, hostname))
            {
                return new CftResult<bool>(false, new ArgumentException("Values must not contain double quotes."));
            }

            if (!string.IsNullOrEmpty(hostname))
            {
                //sc \\ServerName delete snort 
                
                hostname = @"\\" + hostname.Replace("\\", "");

                cmd = QuoteArgument(hostname) +
                    "  delete " + QuoteArgument(serviceName);
            }
            else
            {
                //sc delete "snort"
                cmd = "delete " + QuoteArgument(serviceName);
            }


            try
            {
                string result = RunScCommand(cmd);
                result = result.Replace("\r\n", "");

                if (result.ToLower().Contains("deleteservice success"))
                {
                    return new CftResult<bool>(true);
                }
                else
                {
                    return new CftResult<bool>(false, new Exception(result));
                }
            }
            catch (Exception ex)
            {
                return new CftResult<bool>(false, ex);
            }
        }

        /// <summary>
        /// Null values are skipped, so a null hostname or password passes this check.
        /// </summary>
        private static bool ContainsQuote(params string[] values)
        {
            return values.Any(v => v != null && v.Contains("\""));
        }

        /// <summary>
        /// One value as a quoted argument of a Windows command line: a quote in it becomes \" and
        /// the backslashes before a quote or the end are doubled, so the program reads the value
        /// back as it is. A null value is an empty argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + Regex.Replace(value ?? "", @"(\\*)(""|$)", m => m.Groups[1].Value + m.Groups[1].Value + (m.Groups[2].Length > 0 ? "\\\"" : "")) + "\"";
        }

        /// <summary>
        /// Returns the StartName (logon account) of the matching Win32_Service, or a null value
        /// when no service matches. WMI errors come back inside the result instead of being thrown.
        /// </summary>
        public static CftResult<string> GetServiceRunningAsUser(string serviceName)
        {
            List<IDisposable> disposables = new List<IDisposable>();

            try
            {
                // Backslashes and single quotes are escaped for the WQL string literal, e.g. O'Svc
                // becomes O\'Svc. A null name is queried as an empty string.
                string escapedName = (serviceName ?? "").Replace("\\", "\\\\").Replace("'", "\\'");

                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Service WHERE Name = '" + escapedName + "'"))
                using (var results = searcher.Get())
                {
                    var query = new List<ManagementObject>();
                    foreach (ManagementBaseObject p in results)
                    {
                        var item = p as ManagementObject;
                        if (item != null)
                        {
                            query.Add(item);
                        }
                        // Every returned object is tracked for disposal. The StartName value is
                        // read before the finally block disposes them.
                        disposables.Add(p);
                    }

                    var mo = query.FirstOrDefault();
                    if (mo != null)
                    {
                        return new CftResult<string>(mo["StartName"]?.ToString());
                    }
                }
                
            }
            catch (Exception ex)
            {
                return new CftResult<string>(ex);
            }
            finally
            {
                // Errors from Dispose are swallowed, so cleanup never replaces the result being
                // returned.
                disposables.ForEach(x => 
                {
                    try
                    {
                        x.Dispose();
                    }
                    catch
                    {
                    }
                });
            }

            return new CftResult<string>((string)null);
        }


        /// <summary>
        /// Runs sc.exe with the given arguments, no shell between, and returns only its standard
        /// output. It blocks until that output is closed.
        /// </summary>
        private static string RunScCommand(string arguments)
        {
            
            string executeRes = "";
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.WorkingDirectory = @"C:\Windows\System32";
                startInfo.FileName = Path.Combine(Environment.SystemDirectory, "sc.exe");
                startInfo.Arguments = arguments;

                Process processTemp = new Process();
                processTemp.StartInfo = startInfo;
                
                processTemp.Start();
                // Standard output is read to the end before the process is closed, so the child
                // cannot stall on a full output pipe.
                executeRes = processTemp.StandardOutput.ReadToEnd();
                Thread.Sleep(5000);
                processTemp.Close();
            }
            catch(Exception ex)
            {
                throw ex;
            }

            return executeRes;
        }

        /// <summary>
        /// An empty host means the local machine. When throwException is false, any failure returns
        /// an empty list.
        /// </summary>
        public static List<ServiceController> GetControllerList(string hostName = "", bool throwException = true)
        {
            try
            {
                if (string.IsNullOrEmpty(hostName))
                {
                    hostName = Environment.MachineName;
                }

                return ServiceController.GetServices(hostName).ToList();
            }
            catch (Exception ex)
            {
                if (throwException)
                {
                    throw ex;
                }
                return new List<ServiceController>();
            }
        }

        /// <summary>
        /// With exact, names are compared with ==. Otherwise the first service whose name contains
        /// serviceName matches. Both comparisons are case-sensitive. Returns null when nothing
        /// matches. The caller owns and must dispose the returned controller, and all other
        /// controllers are disposed here. Errors from GetControllerList are thrown.
        /// </summary>
        public static ServiceController FindService(string serviceName, string hostName = "", bool exact = false)
        {
            List<ServiceController> serviceControllers = GetControllerList(hostName);

            ServiceController result = null;

            if (exact)
            {
                // The match is removed from the list before the ForEach below, so it is returned
                // undisposed.
                result = serviceControllers.FirstOrDefault(i => i.ServiceName == serviceName);
                if (result != null)
                {
                    //prevent dispose
                    serviceControllers.Remove(result);
                }

                //prevent connection leak, dispose before returning
                serviceControllers.ForEach(i => i.Dispose());
                return result;
            }
            else
            {
                result = serviceControllers.FirstOrDefault(i => i.ServiceName.Contains(serviceName));
                if (result != null)
                {
                    //prevent dispose
                    serviceControllers.Remove(result);
                }

                //prevent connection leak, dispose before returning
                serviceControllers.ForEach(i => i.Dispose());
                return result;
            }   
        }

        /// <summary>
        /// All substring matches are returned undisposed and owned by the caller; the rest are
        /// disposed. An empty serviceName matches every service.
        /// </summary>
        public static List<ServiceController> FindAllServices(string serviceName, string hostName = "")
        {
            List<ServiceController> serviceControllers = GetControllerList(hostName);

            List<ServiceController> result = serviceControllers.Where(i => i.ServiceName.Contains(serviceName)).ToList();

            foreach(var item in result)
            {
                //prevent dispose
                serviceControllers.Remove(item);
            }

            //prevent connection leak, dispose before returning
            serviceControllers.ForEach(i => i.Dispose());
            return result;  
        }

        /// <summary>
        /// A null controller, or one whose Status throws, maps to NonInstalled. The cast relies on
        /// CftServiceStatus sharing the numeric values of ServiceControllerStatus.
        /// </summary>
        public static CftServiceStatus GetStatus(this ServiceController controller)
        {
            if (controller == null)
            {
                return CftServiceStatus.NonInstalled;
            }

            try
            {
                return (CftServiceStatus)controller.Status;
            }
            catch
            {
                return CftServiceStatus.NonInstalled;
            }
        }

        /// <summary>
        /// A null controller maps to Unknown. The cast relies on ServiceTypeExtended sharing the
        /// numeric values of ServiceType.
        /// </summary>
        public static ServiceTypeExtended ServiceType(this ServiceController controller)
        {
            if (controller != null)
            {
                return (ServiceTypeExtended)controller.ServiceType;
            }

            return ServiceTypeExtended.Unknown;
        }

        public static string ServiceName(this ServiceController controller)
        {
            if (controller != null)
            {
                return controller.ServiceName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns processes whose executable is in dirPath or any folder below it, compared
        /// case-insensitively. Processes whose MainModule cannot be read are skipped silently. If
        /// enumeration itself fails, the list gathered so far is returned together with the
        /// exception.
        /// </summary>
        public static CftResult<List<Process>> GetRunningProcessesContainingStartDirectory(string dirPath)
        {
            List<Process> result = new List<Process>();

            try
            {
                Process[] processes = Process.GetProcesses();


                foreach (Process p in processes)
                {
                    try
                    {
                        //skip processes that will prevent the installer from starting
                        if (p.MainModule.FileName.ToLower().Contains("zaltavel.setup.exe"))
                        {
                            
                            continue;
                        }

                        FileInfo fInfo = new FileInfo(p.MainModule.FileName);
                        // The substring test is only a quick filter. The equality or parent walk
                        // below stops C:\App from matching C:\App2.
                        if (fInfo.Directory.FullName.ToLower().Contains(dirPath.ToLower()))
                        {
                            if (fInfo.Directory.FullName.ToLower() == dirPath.ToLower() || CheckParentDirectoryTree(fInfo.Directory.FullName, dirPath) == true)
                            {
                                result.Add(p);
                            }
                        }
                    }
                    catch
                    {

                    }
                }
                // Only the returned processes stay with the caller.
                processes.Except(result).ToList().ForEach(i => i.Dispose());
            }
            catch (Exception ex)
            {
                return new CftResult<List<Process>>(result, ex);
            }

            return new CftResult<List<Process>>(result);
        }

        /// <summary>
        /// recursive directory check to see if the input dir is part of the requested directory tree
        /// </summary>
        /// <param name="dirPath">dir to be checked if within matchPath</param>
        /// <param name="matchPath">match path to check again</param>
        /// <returns></returns>
        private static bool CheckParentDirectoryTree(string dirPath, string matchPath)
        {
            bool result = false;

            try
            {
                // Walks up one parent per call until the root, where GetParent returns null. For
                // example, C:\A\B\C matches C:\A after two steps. matchPath must not end in a
                // backslash, because parent FullName values have none except at a drive root.
                DirectoryInfo parent = Directory.GetParent(dirPath);

                if (parent != null)
                {
                    if (parent.FullName.ToLower() == matchPath.ToLower())
                    {
                        result = true;
                    }
                    else
                    {
                        result = CheckParentDirectoryTree(parent.FullName, matchPath);
                    }
                }
            }
            catch
            {
            }
            return result;
        }
    }


}
