/*
 * Enumerations used by setup: target platform, Windows service state, service type bits and
 * database install choice; they hold no logic.
 */
using System;
using System.ServiceProcess;
using System.Management;
using System.IO;

namespace ZaltaVel.Setup
{
    public enum Platform : int
    {
        x64,
        x86
    }

    public enum CftServiceStatus : int
    {
        NonInstalled = 100, // service does not exist
        Error = 101,        // can't get the service infos
        /// <summary>
        /// States 1–7 share ServiceControllerStatus numbering, so a controller status casts
        /// directly here; 100 and 101 lie outside that range and cannot clash.
        /// </summary>
        Running = 4,
        StartPending = 2,
        Stopped = 1,
        StopPending = 3,
        Paused = 7,
        PausePending = 6,
        ContinuePending = 5
    };

    // http://msdn.microsoft.com/en-us/library/ms685996%28VS.85%29.aspx
    [Flags]
    public enum ServiceTypeExtended : int
    {
        Unknown = 0,
        KernelDriver = 0x00000001,
        FileSystemDriver = 0x00000002,
        Adapter = 0x00000004,
        RecognizerDriver = 0x00000008,
        Win32OwnProcess = 0x00000010,
        Win32ShareProcess = 0x00000020,
        /// <summary>
        /// As Flags, types combine: Win32OwnProcess | InteractiveProcess gives 0x110.
        /// </summary>
        InteractiveProcess = 0x00000100,
    };

    public enum DbInstallType
    {
        None,
        Sql_New,
        Sql_Existing,
        File
    };
}
