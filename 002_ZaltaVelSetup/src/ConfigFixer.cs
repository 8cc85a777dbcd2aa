/*
 * Produces the admin XML config for an install folder. RunInstall loads a "*.xml.template", writes
 * the log and temp folders from SetupInfo and one listening URL, and saves the result to the
 * config path. RunUpgrade rewrites an existing config in place, turning an old Port element into a
 * Urls list. Both methods leave the URLs they end up with in Urls, and GetAdminConfigTemplatePath
 * and GetConfigPathFromTemplatePath supply the two constructor paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace ZaltaVel.Setup {
	class ConfigFixer {
		public const string ROOT_NODE = "AppAdminConfig";
		public const string TEMPLATE_SEARCH = "*.xml.template";
		public const string PORT_NODE = "Port";
		public const string URL_NODE = "Urls";
		public const string URL_STRING_NODE = "string";

		private readonly string _templatePath;
		private readonly string _configPath;

		public List<string> Urls;

		public static ConfigFixer Instance;

		public ConfigFixer(string templatePath, string configPath) {
			_templatePath = templatePath;
			_configPath = configPath;
		}

		/// <summary>
		/// Maps XPaths to new text. The values are read from SetupInfo once, when this type is
		/// initialized, so later SetupInfo changes are not seen.
		/// </summary>
		public static readonly Dictionary<string, string> Replacements = new Dictionary<string, string>() {
			{ "//AppAdminConfig/LogFolder", SetupInfo.LogFolder },
			{ "//AppAdminConfig/TempFolder", SetupInfo.WorkingFolder },
		};

		public void RunInstall() {
			var doc = new XmlDocument();
			doc.Load(_templatePath);
			foreach (var replacement in Replacements) {
				string xpath = replacement.Key;
				string newValue = replacement.Value;

				// special handling for {folder}
				if (newValue.Contains("{folder}")) {
					var di = new DirectoryInfo(Path.GetDirectoryName(_templatePath));
					// Strips the parent path and the slashes to get the template's own folder
					// name. For C:\App\Server\x.xml.template, "C:\App\Server" minus "C:\App"
					// leaves "\Server", which becomes "Server".
					var folder = di.FullName.Replace(di.Parent.FullName, "").Replace("\\", "").Replace("/", "");
					newValue = newValue.Replace("{folder}", folder);
				}

				var node = doc.SelectSingleNode(xpath);
				if (node != null) {
					node.InnerText = newValue;
				}
			}

			// now for the url addition
			var urlsXpath = "//AppAdminConfig/Urls/string";
			var urlsNode = doc.SelectSingleNode(urlsXpath);
			if (urlsNode != null) {
				// Only the first Urls/string element is set; if there is none, Urls keeps its
				// previous value.
				var url = CreateUrlString(false, SetupInfo.Port.ToString());
				urlsNode.InnerText = url;
				Urls = new List<string>() { url };
			}

			doc.Save(_configPath);
		}

		public void RunUpgrade() {
			var doc = new XmlDocument();
			doc.Load(_configPath);
			var usePort = SetupInfo.Port;

			// Replace Port tag with Urls
			const string portXpath = "//AppAdminConfig/Port";
			var portNode = doc.SelectSingleNode(portXpath);
			if (portNode != null) {
				var port = portNode.InnerText?.Trim();
				// The old port is kept only if it parses within 0 to 65535; otherwise
				// SetupInfo.Port is used. The Port element is removed either way.
				if (!string.IsNullOrEmpty(port) && int.TryParse(port, out var parsedPort) && parsedPort >= 0 && parsedPort <= ushort.MaxValue) {
					usePort = parsedPort;
				}
				portNode.ParentNode.RemoveChild(portNode);
			}

			const string urlsXPath = "//AppAdminConfig/Urls";

			var urls = doc.SelectSingleNode(urlsXPath);
			if (urls != null) {
				// The // path searches the whole document, not only below urls. Blank entries are
				// dropped, so Urls can end up empty.
				var urlsList = urls.SelectNodes("//AppAdminConfig/Urls/string");
				if (urlsList == null || urlsList.Count == 0) {
					Urls = new List<string>() { CreateUrlString(false, usePort.ToString()) };
					var emptyUrlElementNode = CreateUrlStringNode(doc, false, usePort.ToString());
					urls.AppendChild(emptyUrlElementNode);
				} else {
					Urls = new List<string>();
					foreach (XmlNode node in urlsList) {
						var value = node.InnerText?.Trim();
						if (!string.IsNullOrEmpty(value)) {
							Urls.Add(value);
						}
					}
				}
			} else {
				Urls = new List<string>() { CreateUrlString(false, usePort.ToString()) };
				var urlsListNode = CreateUrlNode(doc, false, usePort.ToString());
				doc.SelectSingleNode("//AppAdminConfig").AppendChild(urlsListNode);
			}
			doc.Save(_configPath);
		}


		
		public static string GetAdminConfigTemplatePath(List<string> folderNames) {
			foreach (var folderName in folderNames) {
				// Directory.GetFiles throws if a folder does not exist. The loop returns at the
				// first match, so the first file of the first folder with any template wins; the
				// method returns null if no folder has one.
				string[] files = Directory.GetFiles(Path.Combine(SetupInfo.BaseFolder, folderName), TEMPLATE_SEARCH);
				for (int i = 0; i < files.Length; i++) {
					return files[i];
				}
			}
			return null;
		}

		public static string GetConfigPathFromTemplatePath(string templatePath) {
			return templatePath.Replace(".template", "");
		}

		private static string CreateUrlString(bool https, string port) {
			return $"{(https ? "https" : "http")}://0.0.0.0:{port}";
		}

		private static System.Xml.XmlElement CreateUrlStringNode(System.Xml.XmlDocument xml, bool https, string port) {
			string urlString = CreateUrlString(https, port);
			XmlElement stringNode = xml.CreateElement(URL_STRING_NODE);
			stringNode.InnerText = urlString;
			return stringNode;
		}

		private static System.Xml.XmlElement CreateUrlNode(System.Xml.XmlDocument xml, bool https, string port) {
			XmlElement urlNode = xml.CreateElement(URL_NODE);
			var stringNode = CreateUrlStringNode(xml, https, port);
			urlNode.AppendChild(stringNode);
			return urlNode;
		}
	}
}
