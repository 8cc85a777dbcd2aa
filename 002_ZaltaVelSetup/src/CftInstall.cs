/*
 * Describes one installation found under a base folder: which parts are present, their versions,
 * config values and the matching Windows service. DiscoveryHelper fills it in, and the properties
 * here only derive answers from those values.
 */
using System;
using System.IO;
using System.ServiceProcess;

namespace ZaltaVel.Setup {
	public class CftInstall {
		public string BasePath { get; set; }
		public string LogPath { get; set; }
		public string NodeName { get; set; }
		public DateTime InstallUTC { get; set; }

		public CftVersion ClientVersion;
		public CftVersion ServiceVersion;

		public string ConnectionString { get; set; }
		public string DalType { get; set; }

		public bool CheckConnectionString() {
			return DiscoveryHelper.CheckAnyConnectionString(ConnectionString, DalType);
		}

		/// <summary>
		/// Valid only when the base folder exists and holds the client folder, the service folder,
		/// or both.
		/// </summary>
		public bool IsValid {
			get {
				return Directory.Exists(BasePath) && (HasGui || HasService);
			}
		}

		public bool HasGui {
			get {
				// Path.Combine throws on a null BasePath, and indexing an empty folder list throws
				// on [0]; either case reports no client.
				try {
					return Directory.Exists(Path.Combine(BasePath, SetupInfo.ClientFolders[0]));
				} catch {
					return false;
				}
			}
		}

		public bool HasService {
			get {
				try {
					return Directory.Exists(Path.Combine(BasePath, SetupInfo.ServerFolders[0]));
				} catch {
					return false;
				}
			}
		}

		public string LogFolder { get; set; }
		public string WorkingFolder { get; set; }
		public int Port { get; set; }

		/// <summary>
		/// Returns null when there is no ServiceName; otherwise the SvcHelper lookup decides the
		/// result.
		/// </summary>
		public ServiceController GetServiceInstance() {
			if (!string.IsNullOrEmpty(ServiceName)) {
				return SvcHelper.FindService(ServiceName, "", true);
			}
			return null;
		}

		public string ServiceName { get; set; }

		public string BinaryVersionStr {
			get {
				if (ServiceVersion != null) {
					return ServiceVersion.BinaryVersion;
				}
				if (ClientVersion != null) {
					return ClientVersion.BinaryVersion;
				}
				return "No Version found";
			}
		}

		public string DatabaseVersionStr {
			get {
				if (ServiceVersion != null) {
					return ServiceVersion.DatabaseVersion;
				}

				if (ClientVersion != null) {
					return ClientVersion.DatabaseVersion;
				}

				return "No Version found";
			}
		}

		public string ServiceVersionStr {
			get {
				if (ServiceVersion != null) {
					return ServiceVersion.BinaryVersion;
				}
				return "n/a";
			}
		}

		public string ClientVersionStr {
			get {
				if (ClientVersion != null) {
					return ClientVersion.BinaryVersion;
				}
				return "n/a";
			}
		}
	}
}
