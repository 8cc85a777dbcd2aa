using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace ZaltaVel.Setup.Tests
{
	public class DiscoveryHelperTests
	{
		[Fact]
		public void Create_ReadsTheServiceVersionOfADeployedFolder()
		{
			var basePath = TestFolders.NewTempFolder();
			using (var payload = typeof(SetupInfo).Assembly.GetManifestResourceStream("ZenreZo.Setup.Resources.CFT.OSA.zip"))
			using (var archive = new ZipArchive(payload))
			{
				archive.ExtractToDirectory(basePath);
			}
			var serviceExe = new FileInfo(Path.Combine(basePath, "Service", "ZaltaVel.OSA.App.exe"));

			var install = DiscoveryHelper.Create(basePath);

			Assert.True(install.IsValid);
			Assert.True(install.HasService);
			Assert.Equal(CftVersion.ParseVersion(FileVersionInfo.GetVersionInfo(serviceExe.FullName)).AssemblyVersion, install.ServiceVersion.AssemblyVersion);
			Assert.Equal(serviceExe.CreationTimeUtc, install.InstallUTC);
		}

		[Fact]
		public void Create_RejectsAFolderWithoutTheServiceFolder()
		{
			var basePath = TestFolders.NewTempFolder();
			Directory.CreateDirectory(Path.Combine(basePath, "Dependencies"));

			var install = DiscoveryHelper.Create(basePath);

			Assert.False(install.IsValid);
			Assert.Null(install.ServiceVersion);
		}
	}
}
