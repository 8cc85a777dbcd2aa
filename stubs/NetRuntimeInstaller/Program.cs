// Stand-in for the .NET 5 runtime installers (dotnet-runtime-5.0.17-win-x64.exe and -win-x86.exe),
// which cannot be had here. The setup's payload carries this exe under both names. It accepts the
// installer switches the setup passes, writes the log file named by /log and exits 0; an unknown
// switch exits 1639 (invalid command line), as the real installers do. It installs nothing.
using System;
using System.IO;
using System.Reflection;

namespace NetRuntimeInstaller
{
	internal static class Program
	{
		private const int ERROR_INVALID_COMMAND_LINE = 1639;

		private static int Main(string[] args)
		{
			string logPath = null;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i].ToLowerInvariant())
				{
					case "/install":
					case "/quiet":
					case "/norestart":
						break;
					case "/log":
						if (i + 1 >= args.Length)
						{
							return ERROR_INVALID_COMMAND_LINE;
						}
						logPath = args[++i];
						break;
					default:
						return ERROR_INVALID_COMMAND_LINE;
				}
			}

			if (logPath != null)
			{
				File.AppendAllText(logPath, string.Format("{0:u} {1} {2}{3}{0:u} Stand-in installer: nothing was installed. Exit code 0.{3}",
					DateTime.UtcNow, Path.GetFileName(Assembly.GetEntryAssembly().Location), string.Join(" ", args), Environment.NewLine));
			}
			return 0;
		}
	}
}
