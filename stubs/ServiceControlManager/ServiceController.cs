// Stand-in for System.ServiceProcess.ServiceController, ServiceControllerStatus and ServiceType
// (Windows' service control manager), compiled into the setup in place of the framework assembly
// when it is not built on Windows (ServiceControlManager.targets). Only the members the setup calls.
//
// A service is a key under HKLM\SYSTEM\CurrentControlSet\Services, as "sc create" (stubs/Sc) records
// it. Mono stores key names in lower case, so the service's own name is kept in the value
// "ServiceName". Start runs the service's program: `dotnet` on the .dll named like the ImagePath's
// .exe (an app host's own app), from that folder, and records its process id in the value "Pid", so a
// later run of the setup sees it. The service is Running while that process lives, else Stopped.
// Stop ends the process (SIGTERM, then SIGKILL after 10 s).
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    [Flags]
    public enum ServiceType
    {
        KernelDriver = 0x1,
        FileSystemDriver = 0x2,
        Adapter = 0x4,
        RecognizerDriver = 0x8,
        Win32OwnProcess = 0x10,
        Win32ShareProcess = 0x20,
        InteractiveProcess = 0x100
    }

    public class ServiceController : IDisposable
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";

        private ServiceControllerStatus? _status;

        private ServiceController(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; }

        public ServiceType ServiceType
        {
            get
            {
                using (RegistryKey key = OpenKey(false))
                {
                    return (ServiceType)(int)key.GetValue("Type", (int)ServiceType.Win32OwnProcess);
                }
            }
        }

        /// <summary>Read once and kept until Refresh, as on Windows.</summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (_status == null)
                {
                    using (RegistryKey key = OpenKey(false))
                    {
                        _status = ProcessOf(key) > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
                    }
                }
                return _status.Value;
            }
        }

        public void Refresh()
        {
            _status = null;
        }

        public void Start()
        {
            using (RegistryKey key = OpenKey(true))
            {
                if (ProcessOf(key) > 0)
                {
                    throw new InvalidOperationException("An instance of the service is already running.");
                }

                string dll = Path.ChangeExtension(ProgramPath((string)key.GetValue("ImagePath", "")), ".dll");
                if (!File.Exists(dll))
                {
                    throw new InvalidOperationException("Cannot start service " + ServiceName + " on computer '.'.", new Win32Exception(2));
                }

                var startInfo = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
                {
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(dll)
                };
                using (Process process = Process.Start(startInfo))
                {
                    key.SetValue("Pid", process.Id, RegistryValueKind.DWord);
                }
                key.Flush();
            }
        }

        public void Stop()
        {
            using (RegistryKey key = OpenKey(true))
            {
                int pid = ProcessOf(key);
                if (pid <= 0)
                {
                    throw new InvalidOperationException("Cannot stop " + ServiceName + " service on computer '.'.", new Win32Exception(1062));
                }

                kill(pid, 15);
                for (int i = 0; i < 100 && ProcessOf(key) > 0; i++)
                {
                    Thread.Sleep(100);
                }
                if (ProcessOf(key) > 0)
                {
                    kill(pid, 9);
                }
                key.DeleteValue("Pid", false);
                key.Flush();
            }
        }

        public void Dispose()
        {
        }

        /// <summary>This machine's services; the setup asks only for its own.</summary>
        public static ServiceController[] GetServices(string machineName)
        {
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(ServicesKey))
            {
                if (services == null)
                {
                    return new ServiceController[0];
                }
                return services.GetSubKeyNames().Select(name =>
                {
                    using (RegistryKey key = services.OpenSubKey(name))
                    {
                        return new ServiceController((key?.GetValue("ServiceName") as string) ?? name);
                    }
                }).ToArray();
            }
        }

        /// <summary>
        /// The subkey names are read from disk each time, so a service another process deleted is
        /// gone here too (Mono keeps keys it has opened).
        /// </summary>
        private RegistryKey OpenKey(bool writable)
        {
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(ServicesKey))
            {
                if (services != null && services.GetSubKeyNames().Any(i => string.Equals(i, ServiceName, StringComparison.OrdinalIgnoreCase)))
                {
                    RegistryKey key = services.OpenSubKey(ServiceName, writable);
                    if (key != null)
                    {
                        return key;
                    }
                }
            }
            throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.", new Win32Exception(1060));
        }

        /// <summary>The recorded process id while that process still runs the service's program, else 0.</summary>
        private static int ProcessOf(RegistryKey key)
        {
            int pid = (int)key.GetValue("Pid", 0);
            if (pid <= 0)
            {
                return 0;
            }

            string cmdline = "/proc/" + pid + "/cmdline";
            string dll = Path.GetFileName(Path.ChangeExtension(ProgramPath((string)key.GetValue("ImagePath", "")), ".dll"));
            return File.Exists(cmdline) && File.ReadAllText(cmdline).Contains(dll) ? pid : 0;
        }

        /// <summary>The program part of an ImagePath: quoted, or up to ".exe"; backslashes as this system's separator.</summary>
        private static string ProgramPath(string imagePath)
        {
            string path = imagePath.Trim();
            if (path.StartsWith("\""))
            {
                path = path.Substring(1, Math.Max(path.IndexOf('"', 1) - 1, 0));
            }
            else if (path.IndexOf(".exe", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                path = path.Substring(0, path.IndexOf(".exe", StringComparison.OrdinalIgnoreCase) + 4);
            }
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        [DllImport("libc")]
        private static extern int kill(int pid, int sig);
    }
}
