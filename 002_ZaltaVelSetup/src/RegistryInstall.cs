/*
 * Records one install's base path and UTC time, defaulting to now and an empty path.
 * GetKeyValuePairs shows the time as short date and time, and ToString as short date only.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZaltaVel.Setup {
	public sealed class RegistryInstall {
		public DateTime InstallUTC { get; set; } = DateTime.UtcNow;

		public string BasePath { get; set; } = "";
		public bool IsValidBasePath => Directory.Exists(BasePath);

		public RegistryInstall() {
		}

		public Dictionary<string, string> GetKeyValuePairs() {
			return new Dictionary<string, string>() {
				{ "InstallUTC", InstallUTC.ToShortDateString() + " " + InstallUTC.ToShortTimeString() },
				{ "BasePath", BasePath },
			};
		}

		public override string ToString() {
			return InstallUTC.ToShortDateString() + " - " + BasePath;
		}
	}
}
