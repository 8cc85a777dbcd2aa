/*
 * Finds existing installations on a background worker, then holds the result until the wizard
 * moves on. Init starts the worker; DoWork gathers candidate folders from the registry and from
 * matching Windows services, merges them without regard to case, and keeps each folder that
 * DiscoveryHelper turns into a valid install. Progress messages go to the text box and the shared
 * status line. When the worker finishes, the completion flag lets the Next button enable, and
 * clicking Next publishes the collected list through AppHelper.CFTInstalls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
    public partial class ctrl_Discovery : UserControl, ISetupCtrl
    {
        /// <summary>
        /// Set by the completion handler whether the worker succeeded or failed; BtnNextEnabled
        /// reads it.
        /// </summary>
        private bool _discoveryComplete;
        /// <summary>
        /// Set only after RunWorkerAsync is called, so later Init calls just refresh the status
        /// text.
        /// </summary>
        private bool _initCalled;

        public ctrl_Discovery()
        {
            InitializeComponent();
        }

        public void Init()
        {
            AppHelper.SetStatusText("Discovering Existing PrireNia Secure Cloud Fax OSA App Installations.");
            // The status text is set on every call, but once the worker has been started it is not
            // started again.
            if (_initCalled) { return; }

            if (!bkw_Discovery.IsBusy)
            {
                bkw_Discovery.RunWorkerAsync();
                _initCalled = true;
            }
        }

        /// <summary>
        /// Filled by DoWork on the worker thread and handed over as-is when Next is clicked.
        /// </summary>
        private List<CftInstall> _allCftInstalls = new List<CftInstall>();

        public bool InitCalled { get { return _initCalled; } }
        public bool CanLoad { get { return true; } }
        public bool BtnNextVisible { get { return true; } }

        public bool BtnNextEnabled { get
            {
                if (_discoveryComplete)
                {
                    // Each read of this property after discovery finishes also calls
                    // WaitForNextClick with this control.
                    OsaSetupControl.WaitForNextClick(this);
                    return true;
                }
                else
                    return false;
            }
        }

        public bool BtnBackVisible { get { return false; } }
        public bool BtnBackEnabled { get { return false; } }

        public bool BtnNextClicked()
        {
            // Assigns the same list reference, so AppHelper and this control share one list.
            AppHelper.CFTInstalls = _allCftInstalls;
            return true;
        }

        public bool BtnBackClicked()
        {
            return true;
        }

        private void bkw_Discovery_DoWork(object sender, DoWorkEventArgs e)
        {
            var installPaths = new List<string>();

            bkw_Discovery.ReportProgress(0, "Getting Registry Information");
            try
            {
                var registryPaths = GetInstallPathsFromRegistry();
                installPaths.AddRange(registryPaths);
                bkw_Discovery.ReportProgress(10, string.Format("Found {0} registry keys to search.", registryPaths.Count));
            }
            catch (Exception ex)
            {
                // Rethrowing ends the worker; RunWorkerCompleted then receives the error in
                // e.Error, shows it, and still marks discovery complete.
                throw new Exception("Failed to get Registry Information", ex);
            }

            bkw_Discovery.ReportProgress(15, "Searching through Windows Services.");
            try
            {
                // Service lookup failures and per-service read errors are swallowed inside this
                // helper, so this catch only sees errors raised outside them.
                var servicePaths = GetInstallPathsFromServices();
                installPaths.AddRange(servicePaths);
                bkw_Discovery.ReportProgress(10, string.Format("Found {0} service instances to search.", servicePaths.Count));
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to get Service Information", ex);
            }

            // With no candidate folders, the result is reported as success and the install list
            // stays empty.
            if (installPaths.Count == 0)
            {
                bkw_Discovery.ReportProgress(10, "Install Discovery Complete.");
                bkw_Discovery.ReportProgress(10, "Found no PrireNia Secure Cloud Fax OSA App Installations.");
                e.Result = "Success";
                return;
            }

            // Duplicates are removed ignoring case, keeping the first spelling seen; registry
            // paths were added first, so "C:\Apps\Fax" from the registry wins over "c:\apps\fax"
            // from a service.
            installPaths = installPaths.GroupBy(i => i.ToLower()).Select(i => i.First()).ToList();

            foreach (var path in installPaths)
            {
                var cftInstall = DiscoveryHelper.Create(path);
                // Paths for which Create returns null or an invalid install are dropped without a
                // message.
                if (cftInstall != null && cftInstall.IsValid)
                {
                    _allCftInstalls.Add(cftInstall);
                }
            }

            bkw_Discovery.ReportProgress(0, string.Format("Found {0} installs on this machine.", _allCftInstalls.Count));
            e.Result = "Success";
        }

        private void bkw_Discovery_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only string states are shown; a null or any other object is ignored.
            if (e.UserState != null && e.UserState is string)
            {
                txtStatus.AppendText((string) e.UserState + Environment.NewLine);

                AppHelper.SetStatusText(e.UserState.ToString());
            }
        }

        private void bkw_Discovery_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An error counts as completion too, so the Next button can enable after a failed
            // discovery.
            if (e.Error != null)
            {
                txtStatus.AppendText(e.Error.ToString());
                AppHelper.SetStatusText(e.Error.ToString());
                _discoveryComplete = true;
            }
            else if (e.Result != null && e.Result is string)
            {
                txtStatus.AppendText((string) e.Result + Environment.NewLine);
                AppHelper.SetStatusText(e.Result.ToString());
                _discoveryComplete = true;
            }

            // Lets the wizard re-read the button properties, which now see the completion flag.
            AppHelper.UpdateButtonState();
        }

        private List<string> GetInstallPathsFromRegistry()
        {
            // Only registry entries with a valid base path contribute, and their BasePath values
            // keep registry order.
            return RegistryHelper.GetAllRegistryInstalls().Where(i => i.IsValidBasePath).Select(i => i.BasePath).ToList();
        }

        private List<string> GetInstallPathsFromServices()
        {
            var installPaths = new List<string>();

            List<ServiceController> services = null;
            try
            {
                // If the lookup throws, discovery continues with no service paths.
                services = SvcHelper.FindAllServices("PrireNia Secure Cloud Fax OSA App", "");
            }
            catch
            {
                return installPaths;
            }

            if (services == null || services.Count == 0) { return installPaths; }

            foreach (var svc in services)
            {
                // A service whose ImagePath can't be read or parsed is skipped, so one bad entry
                // doesn't stop the rest.
                try
                {
                    var imagePath = RegistryHelper.ReadKey("ImagePath", @"SYSTEM\CurrentControlSet\Services\" + svc.ServiceName);
                    // ImagePath points at the service executable, so its folder is taken. If that
                    // folder is the first server folder, its parent is used as the install root.
                    // Both sides are lowercased, so the folder name matches in any case. A quoted
                    // program path is read up to its closing quote, leaving any arguments out.
                    if (imagePath.StartsWith("\"")) imagePath = imagePath.Split('"')[1];
                    imagePath = System.IO.Path.GetDirectoryName(imagePath);
                    if (imagePath.ToLower().EndsWith(SetupInfo.ServerFolders[0].ToLower()))
                    {
                        imagePath = System.IO.Directory.GetParent(imagePath).FullName;
                    }

                    // Only folders that exist on disk are kept.
                    if (System.IO.Directory.Exists(imagePath))
                        installPaths.Add(imagePath);
                }
                catch
                {
                }
            }
            // Disposes every ServiceController from the lookup once their names have been read.
            services.ForEach(i => i.Dispose());

            return installPaths;
        }
    }
}
