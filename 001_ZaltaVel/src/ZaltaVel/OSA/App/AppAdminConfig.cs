using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using WF.SDK.Common;
using WF.SDK.Mgt;

namespace ZaltaVel.OSA.App
{ 

    /// <summary>
    /// Persisted by XML serialization to AdminConfig.xml beside the entry assembly. Only public
    /// read-write properties are written, so the private path helpers stay out of the file.
    /// </summary>
    [Serializable]
	public class AppAdminConfig
	{
		//Base Config
		public string ApiEndpoint  { get; set; } = "https://api2.prirenia.com";
		public string Encoding     { get; set; } = "json";

		public string User { get; set; } = "";
		/// <summary>
		/// After UpdatePassword or Save this holds the Clear form in memory. Save writes the
		/// Jumbled form to disk.
		/// </summary>
		public string Pass { get; set; } = "";
        // allow any computer to call the send-fax API.
        public bool AllowAnyMfp { get; set; } = true;
        // list of MFP devices
        public List<MfpConfig> MfpDevices { get; set; } = new();

		//default fax
		public string DefaultFax            { get; set; } = "";
		public string DefaultSubject        { get; set; }= "";
		public string DefaultCoverPageFrom  { get; set; } = "";
		public string DefaultEmail    		{ get; set; } = "";
		public string DefaultReference	    { get; set; } = "";
		public Guid DefaultProdId		    { get; set; } = Guid.Empty;
		public Guid DefaultUserId		    { get; set; } = Guid.Empty;

		public string LogFolder				{ get; set; } = "Log";
		
		public LogVerbocity LogVerbocity	{ get; set; } = LogVerbocity.Everything;
		public LogType LogType				{ get; set; } = LogType.File;
				

		//Purging
		public string TempFolder        { get; set; } = "Temp";
		public bool Purge               { get; set; } = true;
		/// <summary>
		/// 240 minutes is four hours, the same span as the default CacheRefreshHours.
		/// </summary>
		public int PurgeDelayMinutes    { get; set; } = 240;

		public int CacheRefreshHours    { get; set; } = 4;

        // default contacts-grid filter state.
        public bool DefaultShowAccountContacts { get; set; }
		public bool DefaultShowUserContacts    { get; set; }
		public bool DefaultShowProductContacts { get; set; }
 
        // urls exposed by the local web server
        public List<string> Urls { get; set; } = new();

        // serve the admin ui over https.
        public bool UseHttps { get; set; } = true;

        // name of the x509 certificate used when UseHttps is true.
        public string HttpsCertName { get; set; } = "";

        /// <summary>
        /// Uses the entry assembly's folder, not the working directory, so the file is found
        /// however the process is started.
        /// </summary>
        private string path => Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
		private string file => GetFullPath("AdminConfig.xml");
		public string GetFullPath(string item) => Path.Combine(path, item);

        public static string BinFolder
        {
            get {
                // Computed once and cached. Two threads racing here would only repeat the same
                // lookup.
                if (_binFolder == null) {
                    _binFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                }
                return _binFolder;
            }
        }
        private static string _binFolder = null;

        //----------------------
		//password
		//----------------------
		public void UpdatePassword() {
			
			//get password: lets see what we got
			var pw = GetPassword(User, Pass);

			//can't get no password
			if (!pw.HasValue) {
				
				// Null means the user or password is empty, or neither form passed the login
				// check.
				AppLog.WriteError("AppAdminConfig.UpdatePassword: Password (or username) was invalid.");
				return;

			}

			//ok - we got a password
			var jumbled = pw.Value.Jumbled;
			var clear   = pw.Value.Clear;

			//the xml file has cleartext password
			//jumble it and save it back
			if (Pass == clear) {
				
				// When the file held the Clear form, the Jumbled form is saved to disk, then Pass
				// is set back to Clear below.
				Pass = jumbled;
				_Save();

				AppLog.WriteError("AppAdminConfig.UpdatePassword: Updating XML Config's clear text password.");

			}
			
			//finally update the password
			Pass = clear;
			
			//no reason to save this

		}


        //----------------------
        //load
        //----------------------
        public AppAdminConfig Load() {
			// Returns a new instance rather than filling this one. A fresh default config is
			// passed as the fallback.
			return WF.SDK.Common.XmlSerializationHelper.LoadFromDisk<AppAdminConfig>(file, null, new AppAdminConfig());
		}


		//----------------------
		//save
		//----------------------
		public void Save() {

			// Makes up to two login calls. When neither form is accepted, Pass is saved unchanged.
			var pw = GetPassword(User, Pass);
			
			if (pw.HasValue) {
				Pass = pw.Value.Jumbled;
			}
				
			// Pass is swapped only for the write, so afterwards it holds the Clear form in memory.
			_Save();

			if (pw.HasValue) {
				Pass = pw.Value.Clear;
			}

		}


		//----------------------
		//save
		//----------------------
		private void _Save() {

			WF.SDK.Common.XmlSerializationHelper.SaveToDisk(this, file);

		}


		//----------------------
		//password
		//----------------------
		public static AdminPassword? GetPassword(string user, string password) {
			
			//blank spaces
			if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(user)) {
				// No login call is made for an empty user or password.
				return null;
			}
			
			//get jumbled version
			var jumbled = Helpers.StringPasswordJumbler.JumbleString(password);

			//so we can check same order - got cleartext, then see if we got jumbled
			bool valid = AppApi.IsValidLogin(user, password);
			if (valid) {
				return new AdminPassword{ Clear = password, Jumbled = jumbled };
			}

			// Whichever value the login accepts becomes Clear, and the other becomes Jumbled.
			valid = AppApi.IsValidLogin(user, jumbled);
			if (valid) {
				return new AdminPassword { Clear = jumbled, Jumbled = password };
			}

			//nope
			return null;

		}


	}

}
