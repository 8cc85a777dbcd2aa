using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ZaltaVel.Setup.Tests
{
	public class ConfigFixerTests
	{
		private static readonly string LogFolder = Path.Combine(Path.GetTempPath(), "zaltavel-setup-tests", "Log");
		private static readonly string WorkingFolder = Path.Combine(Path.GetTempPath(), "zaltavel-setup-tests", "Temp");

		/// <summary>
		/// ConfigFixer copies the folders when its type initialises (which Mono may do as soon as
		/// a test method using it is compiled), so they are set here, before that, and never change.
		/// </summary>
		public ConfigFixerTests()
		{
			SetupInfo.LogFolder = LogFolder;
			SetupInfo.WorkingFolder = WorkingFolder;
		}

		[Fact]
		public void RunInstall_WritesTheDeployedTemplateWithTheChosenFoldersAndPort()
		{
			SetupInfo.BaseFolder = TestFolders.NewTempFolder();
			SetupInfo.Port = 8123;
			Directory.CreateDirectory(Path.Combine(SetupInfo.BaseFolder, "Dependencies"));
			Directory.CreateDirectory(Path.Combine(SetupInfo.BaseFolder, "Service"));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AdminConfig.xml.template"),
				Path.Combine(SetupInfo.BaseFolder, "Service", "AdminConfig.xml.template"));

			var template = ConfigFixer.GetAdminConfigTemplatePath(new List<string> { "Dependencies", "Service" });
			var fixer = new ConfigFixer(template, ConfigFixer.GetConfigPathFromTemplatePath(template));
			fixer.RunInstall();

			var config = XDocument.Load(Path.Combine(SetupInfo.BaseFolder, "Service", "AdminConfig.xml")).Root;
			Assert.Equal(LogFolder, config.Element("LogFolder").Value);
			Assert.Equal(WorkingFolder, config.Element("TempFolder").Value);
			Assert.Equal(new[] { "http://0.0.0.0:8123" }, config.Element("Urls").Elements("string").Select(i => i.Value));
			Assert.Equal(new[] { "http://0.0.0.0:8123" }, fixer.Urls);
		}

		[Theory]
		[InlineData("<Port>8080</Port>", new[] { "http://0.0.0.0:8080" })]
		[InlineData("<Port>not a port</Port>", new[] { "http://0.0.0.0:5000" })]
		[InlineData("<Port>8080</Port><Urls />", new[] { "http://0.0.0.0:8080" })]
		[InlineData("<Port>8080</Port><Urls><string>http://0.0.0.0:9000</string></Urls>", new[] { "http://0.0.0.0:9000" })]
		public void RunUpgrade_FoldsThePortIntoUrls(string oldSettings, string[] expectedUrls)
		{
			SetupInfo.Port = 5000;
			var configPath = Path.Combine(TestFolders.NewTempFolder(), "AdminConfig.xml");
			File.WriteAllText(configPath, "<AppAdminConfig><LogFolder>Log</LogFolder>" + oldSettings + "</AppAdminConfig>");

			var fixer = new ConfigFixer(configPath + ".template", configPath);
			fixer.RunUpgrade();

			var config = XDocument.Load(configPath).Root;
			Assert.Null(config.Element("Port"));
			Assert.Equal("Log", config.Element("LogFolder").Value);
			Assert.Equal(expectedUrls, config.Element("Urls").Elements("string").Select(i => i.Value));
			Assert.Equal(expectedUrls, fixer.Urls);
		}
	}
}
