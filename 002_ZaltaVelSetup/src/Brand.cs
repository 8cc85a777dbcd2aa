/*
 * Loads the setup's branding from manifest resources once, when the static Instance is first used:
 * an icon, a logo image, a terms document and a name. Load walks every resource whose name
 * contains ".Brand." and matches the part after that marker against fixed file names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Drawing;

namespace ZaltaVel.Setup {
	public class Brand {

		public const string FILE_NAME_NO_EXT_COMPANY = "Company";
		public const string FILE_NAME_ICON = FILE_NAME_NO_EXT_COMPANY + "Icon.ico";
		public const string FILE_NAME_TERMS = FILE_NAME_NO_EXT_COMPANY + "Terms.rtf";
		public const string FILE_NAME_LOGO = FILE_NAME_NO_EXT_COMPANY + "Logo.png";
		public const string FOLDER_NAME_BRAND = "Brand";

		public string Name;
		public Image Logo;
		public MemoryStream LogoData;
		public Icon Icon;
		public MemoryStream IconData;
		public TermsConditions TermsAndConditions;
		public bool HasTermsAndConditions => TermsAndConditions != null && !string.IsNullOrWhiteSpace(TermsAndConditions.Data);

		public static readonly Brand Instance;

		static Brand() {
			Instance = new Brand();
		}

		private Brand() {
			Load();
		}

		private void Load() {

			// add brand info
			var assembly = Assembly.GetExecutingAssembly();

			var brand = ".Brand.";

			foreach (var resource in assembly.GetManifestResourceNames().Where(x => x.Contains(brand))) {

				// For a resource named "X.Brand.CompanyLogo.png" this leaves "CompanyLogo.png".
				var fileOrFolder = resource.Substring(resource.IndexOf(brand) + brand.Length);

				if (fileOrFolder == FILE_NAME_ICON) {
					Copy(assembly, resource, out IconData);
					Icon = new Icon(IconData, 128, 128);
				} else if (fileOrFolder == FILE_NAME_LOGO) {
					Copy(assembly, resource, out LogoData);
					Logo = new Bitmap(LogoData);
				} else if (fileOrFolder == FILE_NAME_TERMS) {
					TermsAndConditions = TermsConditions.FromStream(assembly.GetManifestResourceStream(resource));
				} else if (Path.GetFileNameWithoutExtension(fileOrFolder) == FILE_NAME_NO_EXT_COMPANY) {
					Name = Path.GetExtension(fileOrFolder).Substring(1);
				}
			}
		}

		/// <summary>
		/// Buffers the resource in memory and rewinds it. The streams are kept as fields because
		/// Bitmap needs its source stream open for as long as the image is used.
		/// </summary>
		private void Copy(Assembly assembly, string resourceName, out MemoryStream dest) {
			dest = new MemoryStream();
			using (var stream = assembly.GetManifestResourceStream(resourceName)) {
				stream.CopyTo(dest);
			}
			dest.Position = 0;
		}
	}
}
