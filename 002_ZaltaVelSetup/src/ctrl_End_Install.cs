/*
 * Runs the last page of the setup wizard. On its first display it deletes the extraction folder,
 * adds a record of this install (base folder and UTC time) to the install list kept in the
 * registry, and fills two text boxes with addresses built from the configured URLs. Later calls to
 * Init only reset the status text. Both wizard buttons are hidden and disabled, so the user leaves
 * this page through Finish, which exits the application.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.ServiceProcess;


namespace ZaltaVel.Setup
{
    public partial class ctrl_End_Install : UserControl, ISetupCtrl
    {
        private bool _deployDone = false;

        public ctrl_End_Install()
        {
            InitializeComponent();
        }

        public void Init()
        {
            AppHelper.SetStatusText("Status:  Install Complete.");
            // The guard comes after the status update so the status text is reset on every visit,
            // while cleanup and the registry write happen once.
            if (InitCalled)
                return;
            this.InitCalled = true;
            // Delete extract folder.
            DirectoryInfo extract = new DirectoryInfo(Setup.SetupInfo.ExtractFolder);
            // Delete(true) removes the folder with all of its contents, and the step is skipped if
            // the folder is already gone.
            if (extract.Exists)
                extract.Delete(true);
            // Update Registry installed
            try
            {
                WriteRegistry();
                AppHelper.SetStatusText("Update Registry Info Complete!");
                AppHelper.UpdateButtonState();
            }
            catch (Exception ex)
            {
                AppHelper.SetStatusText("Updating Registry Info Failed: " + ex.Message);
            }

            // This runs whether or not the registry write failed.
            PopulateUrls();
        }



        public bool InitCalled { get; private set; }
        public bool CanLoad { get { return true; } }
        public bool BtnNextVisible { get { return false; } }
        public bool BtnNextEnabled { get { return false; } }
        public bool BtnBackVisible { get { return false; } }
        public bool BtnBackEnabled { get { return false; } }


        public bool BtnNextClicked()
        {
            return true;
        }

        public bool BtnBackClicked()
        {
            return true;
        }

        private void PopulateUrls()
        {
            string httpUrl = null;
            string httpsUrl = null;
            if (ConfigFixer.Instance?.Urls != null && ConfigFixer.Instance.Urls.Count > 0)
            {
                // Takes the first URL that does not start with "https", ignoring case. A null
                // entry is skipped because x?.ToLower() gives null and null == false is false. If
                // no URL matches, it falls back to the first URL in the list.
                httpUrl = ConfigFixer.Instance.Urls.FirstOrDefault(x => x?.ToLower().StartsWith("https") == false);
                if (string.IsNullOrEmpty(httpUrl))
                    httpUrl = ConfigFixer.Instance.Urls[0];
                if (!httpUrl.EndsWith("/"))
                    httpUrl += "/";
                httpUrl += "Admin/Login";

                httpsUrl = ConfigFixer.Instance.Urls.FirstOrDefault(x => x?.ToLower().StartsWith("https") == true);
                if (string.IsNullOrEmpty(httpsUrl))
                    httpsUrl = ConfigFixer.Instance.Urls[0];
            }
            // Wildcard and loopback hosts are replaced with the machine name. A host is only
            // replaced when a port follows it.
            if (string.IsNullOrWhiteSpace(httpUrl))
                httpUrl = $"http://{Environment.MachineName}:{Setup.SetupInfo.Port}/Admin/Login";
            else
                httpUrl = httpUrl.Replace("://0.0.0.0:", "://" + Environment.MachineName + ":")
                    .Replace("://127.0.0.1:", "://" + Environment.MachineName + ":")
                    .Replace("://localhost:", "://" + Environment.MachineName + ":");
            // When no URL is configured, the fallback is a plain http address on the setup port
            // without the login path.
            if (string.IsNullOrWhiteSpace(httpsUrl))
                httpsUrl = $"http://{Environment.MachineName}:{Setup.SetupInfo.Port}";
            else
                httpsUrl = httpsUrl.Replace("://0.0.0.0:", "://" + Environment.MachineName + ":")
                    .Replace("://127.0.0.1:", "://" + Environment.MachineName + ":")
                    .Replace("://localhost:", "://" + Environment.MachineName + ":");
            this.txtAdmin.Text = httpUrl;
            this.txtMfp.Text = httpsUrl;
        }

        private void cmdFinish_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void WriteRegistry()
        {
            try
            {
                // Reads the existing installs, appends this one and writes the whole list back, so
                // earlier entries are kept.
                var installs = Setup.RegistryHelper.GetAllRegistryInstalls();
                Setup.RegistryInstall newInstall = new Setup.RegistryInstall()
                {
                    BasePath = Setup.SetupInfo.BaseFolder,
                    InstallUTC = DateTime.UtcNow
                };
                
                installs.Add(newInstall);
                RegistryHelper.PutAllRegistryInstalls(installs);
                
            }
            catch
            { throw; }
        }

        private void cmdOpenAdmin_Click(object sender, EventArgs e)
        {
            // Opens whatever the text box holds through the shell, so an address the user edited
            // is the one that gets opened.
            System.Diagnostics.Process.Start(txtAdmin.Text);
        }

    }
}
