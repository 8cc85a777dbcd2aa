// Stand-in for Windows' sc.exe, as the setup's SvcHelper.RunCommandAsAdmin starts it:
//   C:\Windows\system32\sc.exe create|delete <name> <option>= <value> ...
// It knows only "create" and "delete". sc create records the service under
// HKLM\SYSTEM\CurrentControlSet\Services\<name> (ImagePath, DisplayName, ObjectName, Start, Type,
// ErrorControl, and ServiceName: Mono keeps key names in lower case) for the ServiceController
// stand-in (stubs/ServiceControlManager); sc delete removes it. The output and exit codes are sc's.
//
// The line is read by its option names: the service name is the words between the verb and the
// first option, and each value is the words up to the next option.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Sc
{
    public static class Program
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";

        /// <summary>sc's option names; this one records the first five.</summary>
        private static readonly string[] Options = { "binpath=", "obj=", "password=", "displayname=", "start=", "type=", "error=", "group=", "tag=", "depend=" };

        private static readonly Dictionary<string, int> StartTypes = new Dictionary<string, int>
        {
            { "boot", 0 }, { "system", 1 }, { "auto", 2 }, { "demand", 3 }, { "disabled", 4 }
        };

        public static int Main(string[] args)
        {
            return Sc(args.ToList());
        }

        private static int Sc(List<string> words)
        {
            string verb = words.Count > 0 ? words[0].ToLowerInvariant() : "";
            int firstOption = words.Count > 1 ? words.FindIndex(1, IsOption) : -1;
            string name = string.Join(" ", words.Skip(1).Take((firstOption < 0 ? words.Count : firstOption) - 1));
            var options = new Dictionary<string, string>();
            for (int i = firstOption; i >= 0 && i < words.Count;)
            {
                int next = words.FindIndex(i + 1, IsOption);
                if (next < 0) next = words.Count;
                options[words[i].ToLowerInvariant()] = string.Join(" ", words.Skip(i + 1).Take(next - i - 1));
                i = next;
            }

            if (verb == "create")
            {
                return Create(name, options);
            }
            if (verb == "delete" && options.Count == 0)
            {
                return Delete(name);
            }
            Console.Out.Write("ERROR:  Unrecognized command\r\n\r\nDESCRIPTION:\r\n        This sc.exe knows \"create\" and \"delete\".\r\n");
            return 1;
        }

        private static int Create(string name, Dictionary<string, string> options)
        {
            if (name == "" || options.Keys.Except(Options.Take(5)).Any() || !options.ContainsKey("binpath=") || options["binpath="] == ""
                || (options.ContainsKey("start=") && !StartTypes.ContainsKey(options["start="].ToLowerInvariant())))
            {
                return Fail("CreateService", 87, "The parameter is incorrect.");
            }

            using (RegistryKey services = Registry.LocalMachine.CreateSubKey(ServicesKey))
            {
                if (Exists(services, name))
                {
                    return Fail("CreateService", 1073, "The specified service already exists.");
                }

                using (RegistryKey key = services.CreateSubKey(name))
                {
                    string start;
                    options.TryGetValue("start=", out start);
                    string obj;
                    options.TryGetValue("obj=", out obj);
                    string displayName;
                    options.TryGetValue("displayname=", out displayName);

                    key.SetValue("ServiceName", name);
                    key.SetValue("Type", 0x10, RegistryValueKind.DWord);
                    key.SetValue("Start", StartTypes[(start ?? "demand").ToLowerInvariant()], RegistryValueKind.DWord);
                    key.SetValue("ErrorControl", 1, RegistryValueKind.DWord);
                    key.SetValue("ImagePath", options["binpath="], RegistryValueKind.ExpandString);
                    key.SetValue("DisplayName", string.IsNullOrEmpty(displayName) ? name : displayName);
                    key.SetValue("ObjectName", string.IsNullOrEmpty(obj) ? "LocalSystem" : obj);
                    key.Flush();
                }
            }

            Console.Out.Write("[SC] CreateService SUCCESS\r\n");
            return 0;
        }

        private static int Delete(string name)
        {
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(ServicesKey, true))
            {
                if (name == "" || services == null || !Exists(services, name))
                {
                    return Fail("OpenService", 1060, "The specified service does not exist as an installed service.");
                }
                services.DeleteSubKeyTree(name);
                services.Flush();
            }

            Console.Out.Write("[SC] DeleteService SUCCESS\r\n");
            return 0;
        }

        private static bool IsOption(string word)
        {
            return Options.Contains(word.ToLowerInvariant());
        }

        private static bool Exists(RegistryKey services, string name)
        {
            return services.GetSubKeyNames().Any(i => i.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static int Fail(string call, int code, string message)
        {
            Console.Out.Write("[SC] " + call + " FAILED " + code + ":\r\n\r\n" + message + "\r\n\r\n");
            return code;
        }
    }
}
