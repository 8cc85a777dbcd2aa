using System;
using System.IO;
using Xunit;

// The setup keeps its state in statics (SetupInfo, AppHelper), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaltaVel.Setup.Tests
{
	internal static class TestFolders
	{
		public static string NewTempFolder()
		{
			var path = Path.Combine(Path.GetTempPath(), "zaltavel-setup-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Mono keeps its registry in files; the tests use a temporary store unless one is given.
		/// </summary>
		public static void UseTemporaryRegistry()
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")))
			{
				Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewTempFolder());
			}
		}
	}
}
