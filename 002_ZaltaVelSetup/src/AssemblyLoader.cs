using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ZaltaVel.Setup {
	/// <summary>
	/// Helper class to setup and manage assembly imports
	/// </summary>
	public static class AssemblyLoader {

		#region Globals

		/// <summary>
		/// Initialized before EmbeddedLibraries because static fields initialize in textual order
		/// and that list reads this field.
		/// </summary>
		public static Assembly ExecutingAssembly = Assembly.GetExecutingAssembly();
		/// <summary>
		/// The list of all embedded dll files
		///
		/// If you want a single zipped import, this gets more complicated but some sample code here:
		///
		/// https://stackoverflow.com/questions/953953/how-to-read-embedded-resource-text-file
		/// </summary>
		public static string[] EmbeddedLibraries = ExecutingAssembly.GetManifestResourceNames()
			.Where(x => x.EndsWith(".dll") || x.EndsWith(".exe")).ToArray();

		private static List<string> _tempCopies = new List<string>();
		private static string _tempFolder;

		#endregion Globals

		#region Constructor

		/// <summary>
		/// Runs on first use of the class, so the temp folder exists before any resolve request can
		/// write into it.
		/// </summary>
		static AssemblyLoader() {
			CreateTempFolder();
		}

		private static void CreateTempFolder() {


			// if we already created the folder, don't create the folder again
			if (!String.IsNullOrEmpty(_tempFolder) && Directory.Exists(_tempFolder)) {
				return;
			}

			// build new tempfoldername
			string tmpPath = Path.GetTempPath();
			var folder = Guid.NewGuid().ToString();
			string tmpFull;
			do {
				tmpFull = Path.Combine(tmpPath, folder);
				_tempFolder = tmpFull;
			} while (Directory.Exists(tmpFull));

			Directory.CreateDirectory(_tempFolder);

		}
		#endregion Constructor

		#region Helpers

		/// <summary>
		/// Copies the embedded resource to the temp folder and returns the path to the import
		/// </summary>
		/// <param name="args"></param>
		/// <returns>Returns the path to the temporary file to load, or null if dll not found</returns>
		public static string CreateTempCopy(ResolveEventArgs args) {
			// Null means the requested assembly is not embedded, so the runtime's normal failure
			// is left to apply.
			string resource = GetAssemblyResourceName(args);
			if (string.IsNullOrEmpty(resource)) {
				return null;
			}
			// The copy keeps the extension of the resource it came from, so an embedded exe is
			// written as an exe.
			string assemblyDll = GetBaseAssemblyName(args) + (resource.EndsWith(".dll") ? ".dll" : ".exe");
			string destination = Path.Combine(_tempFolder, assemblyDll);
			using (Stream stm = ExecutingAssembly.GetManifestResourceStream(resource)) {
				stm.Seek(0, SeekOrigin.Begin);

				// CreateNew throws if this file is already in the temp folder, so a second copy of
				// the same name raises an exception.
				using (FileStream outFile = new FileStream(destination, FileMode.CreateNew, FileAccess.Write)) {
					stm.CopyTo(outFile);
				}
			}
			// Recorded so TearDown can delete it later.
			_tempCopies.Add(destination);
			return destination;
		}

		/// <summary>
		/// Loads an assembly that was actually embedded in the application
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public static Assembly LoadAssembly(ResolveEventArgs args) {

			string destination = CreateTempCopy(args);
			if (destination == null) {
				return null;
			}
			// Loads from the temp copy, which must stay on disk while the assembly is in use.
			return Assembly.LoadFrom(destination);
		}

		/// <summary>
		/// Returns the embedded resource assembly filename with the '.dll' extension
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		private static string GetAssemblyNameDll(ResolveEventArgs args) {
			return GetBaseAssemblyName(args) + ".dll";
		}
		/// <summary>
		/// Returns the embedded resource assembly filename with the '.exe' extension
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		private static string GetAssemblyNameExe(ResolveEventArgs args) {
			return GetBaseAssemblyName(args) + ".exe";
		}

		/// <summary>
		/// Returns the assembly name without the extension
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		private static string GetBaseAssemblyName(ResolveEventArgs args) {
			AssemblyName assemblyName = new AssemblyName(args.Name);
			return assemblyName.Name;
		}

		/// <summary>
		/// Gets the resource path of the file including 'asby.' etc from the args
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		private static string GetAssemblyResourceName(ResolveEventArgs args) {
			string assemblyDll = GetAssemblyNameDll(args);
			// A .dll resource is preferred; an .exe is tried only when no .dll name matches. The
			// first match wins. The name must follow a dot, so "Bar.dll" does not match "Foo.Bar.dll".
			var resource = EmbeddedLibraries.Where(lib => lib.EndsWith("." + assemblyDll)).FirstOrDefault();
			if (!String.IsNullOrEmpty(resource)) {
				return resource;
			}
			string assemblyExe = GetAssemblyNameExe(args);
			resource = EmbeddedLibraries.Where(lib => lib.EndsWith("." + assemblyExe)).FirstOrDefault();
			if (!String.IsNullOrEmpty(resource)) {
				return resource;
			}
			return null;
		}

		#endregion Helpers

		#region General

		/// <summary>
		/// Handler that resolvesthe assembly locations for all embedded dlls.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
			// Any failure returns null so the resolve event never throws back into the runtime.
			try {
				return LoadAssembly(args);
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Adds the event into AppDomain for ResolveEvent of Assemblies
		/// </summary>
		public static void Setup() {
			// Must be registered before any type from an embedded library is first used, or that
			// load fails before this handler can run.
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
		}

		/// <summary>
		/// Clean up temp files
		/// </summary>
		public static void TearDown() {
			if (_tempCopies != null) {
				foreach (string file in _tempCopies) {
					// Copies of assemblies loaded into this process are usually locked, so failed
					// deletes are skipped.
					if (File.Exists(file)) {
						try {
							File.Delete(file);
						} catch {
							// do not delete for now.  if file is in use it fails
						}
					}
				}
			}
		}

		#endregion General
	}
}
