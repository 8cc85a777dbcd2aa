using System;
using System.Diagnostics;

namespace ZaltaVel.Setup {
	/// <summary>
	/// Packs two two-part versions into one Version: Major.Minor is the binary version and
	/// Build.Revision is the database version.
	/// </summary>
	public class CftVersion {
		public CftVersion(Version version) {
			AssemblyVersion = version;
		}
		public CftVersion() {
			AssemblyVersion = new Version(0, 0, 0, 0);
		}

		public Version AssemblyVersion { get; private set; }
		public string BinaryVersion {
			get {
				return string.Join(".", AssemblyVersion.Major, AssemblyVersion.Minor);
			}
		}

		public string DatabaseVersion {
			get {
				return string.Join(".", AssemblyVersion.Build, AssemblyVersion.Revision);
			}
		}

		public int BinaryVersionInt {

			get {
				// For example, 3.12 gives 30012. Minor must stay below 10000 for the setter to
				// split the value back the same way.
				return (AssemblyVersion.Major * 10000) + (AssemblyVersion.Minor);
			}
			set {
				// 30012 splits into major 3 and minor 12. A negative value gives negative parts,
				// and Version throws on those.
				var major = Math.DivRem(value, 10000, out int minor);
				AssemblyVersion = new Version(major, minor, AssemblyVersion.Build, AssemblyVersion.Revision);
			}
		}

		public int DatabaseVersionInt {
			get {
				return (AssemblyVersion.Build * 10000) + (AssemblyVersion.Revision);
			}
			set {
				var build = Math.DivRem(value, 10000, out int revision);
				AssemblyVersion = new Version(AssemblyVersion.Major, AssemblyVersion.Minor, build, revision);
			}
		}

		public static CftVersion ParseVersion(FileVersionInfo info) {
			return ParseVersion(info.ProductMajorPart, info.ProductMinorPart, info.ProductBuildPart, info.ProductPrivatePart);
		}

		/// <summary>
		/// Parses a version string
		/// </summary>
		/// <param name="binaryMajor"></param>
		/// <param name="binaryMinor"></param>
		/// <param name="databaseMajor"></param>
		/// <param name="databaseMinor"></param>
		/// <returns>The parsed version</returns>
		public static CftVersion ParseVersion(string binaryMajor = null, string binaryMinor = null, string databaseMajor = null, string databaseMinor = null) {
			// Null or non-numeric parts become 0 instead of throwing.
			int.TryParse(binaryMajor, out int maj);
			int.TryParse(binaryMinor, out int min);

			int.TryParse(databaseMajor, out int dbMaj);
			int.TryParse(databaseMinor, out int dbMin);

			return new CftVersion(new Version(maj, min, dbMaj, dbMin));
		}

		/// <summary>
		/// Parses a version string
		/// </summary>
		/// <param name="binaryMajor"></param>
		/// <param name="binaryMinor"></param>
		/// <param name="databaseMajor"></param>
		/// <param name="databaseMinor"></param>
		/// <returns>The parsed version</returns>
		public static CftVersion ParseVersion(int binaryMajor = 0, int binaryMinor = 0, int databaseMajor = 0, int databaseMinor = 0) {
			return new CftVersion(new Version(binaryMajor, binaryMinor, databaseMajor, databaseMinor));
		}

		/// <summary>
		/// Parses a version string
		/// </summary>
		/// <param name="fourPartVersionString"></param>
		/// <returns>The parsed version</returns>
		public static CftVersion ParseVersion(string fourPartVersionString) {
			// Throws if the string is not a valid Version, for example if it is empty or has a
			// non-numeric part.
			return new CftVersion(new Version(fourPartVersionString));
		}

		/// <summary>
		/// Parses version from binary and database strings
		/// </summary>
		/// <param name="twoPartBinaryVersionString">The "Major.Minor" format binary version string</param>
		/// <param name="twoPartDatabaseVersionString">The "Build.Revision" format database version string</param>
		/// <returns></returns>
		public static CftVersion ParseVersion(string twoPartBinaryVersionString = "", string twoPartDatabaseVersionString = "") {

			if (string.IsNullOrEmpty(twoPartBinaryVersionString)) {
				twoPartBinaryVersionString = "0.0";
			}
			if (string.IsNullOrEmpty(twoPartDatabaseVersionString)) {
				twoPartDatabaseVersionString = "0.0";
			}
			return ParseVersion(twoPartBinaryVersionString + "." + twoPartDatabaseVersionString);
		}

		/// <summary>
		/// Returns a new CftVersion given a binary version (Major*10000 + Minor) and database version (Build*10000 + Revision)
		/// </summary>
		/// <param name="binaryVersion"></param>
		/// <param name="databaseVersion"></param>
		/// <returns></returns>
		public static CftVersion ParseVersion(int? binaryVersion = null, int? databaseVersion = null) {
			var version = new CftVersion();

			if (binaryVersion.HasValue) {
				version.BinaryVersionInt = binaryVersion.Value;
			}

			if (databaseVersion.HasValue) {
				version.DatabaseVersionInt = databaseVersion.Value;
			}

			return version;
		}
	}
}
