/*
 * Lists the installs held in AppHelper.CFTInstalls, lets the user pick one or browse to another
 * folder, and on Next passes the chosen install to SetupInfo.SetSetupInfo. Next stays disabled
 * until a row is selected. Each click, selection change or browse asks AppHelper to refresh the
 * button state.
 */
using System;
using System.Windows.Forms;
using BrightIdeasSoftware;

namespace ZaltaVel.Setup
{
    public partial class ctrl_SelectExistingInstall : UserControl, ISetupCtrl
    {
        /// <summary>
        /// Returns null when nothing is selected or the selected object is not a CftInstall,
        /// because any failure of the cast is swallowed.
        /// </summary>
        public CftInstall SelectedInstall
        {
            get
            {
                CftInstall result = null;

                try { result = (CftInstall)olv.SelectedObject; } catch { }

                return result;
            }
        }

        public ctrl_SelectExistingInstall()
        {
            InitializeComponent();
        }
        
        private bool _initCalled;

        public void Init()
        {
            if (_initCalled) { return; }
            _initCalled = true;

            // The date column has an empty AspectName, so its text is built here from InstallUTC
            // as the short date and short time joined by one space.
            olvInstallDate.AspectGetter = delegate(object obj) { return ((CftInstall)obj).InstallUTC.ToShortDateString() + " " + ((CftInstall)obj).InstallUTC.ToShortTimeString(); };

            olv.SetObjects(AppHelper.CFTInstalls);

            // Auto select if only got one option.
            if (AppHelper.CFTInstalls.Count == 1)
            {
                olv.SelectedObject = AppHelper.CFTInstalls[0];
            }
            
            olv.Update();

            // Cleared first, so wizard types other than Update and UnInstall show no description.
            lblDesc.Text = "";

            if (SetupInfo.WizardType == WizardType.Update)
            {
                lblDesc.Text = "You have chosen to update or repair an existing installation.  Please select the existing installation to upgrade or repair.  If you do not find it in the list, you can locate it by browsing for an installation folder.";
            }
            if (SetupInfo.WizardType == WizardType.UnInstall)
            {
                lblDesc.Text = "You have chosen to uninstall an existing installation.  Please select the existing installation or browse to and existing installation if it is not listed.";
            }

        }

        public bool InitCalled { get { return _initCalled; } }
        public bool CanLoad { get { return true; } }
        public bool BtnNextVisible { get { return true; } }

        public bool BtnNextEnabled
        {
            // Next is enabled only while a CftInstall row is selected.
            get { return SelectedInstall != null; }
        }

        public bool BtnBackVisible { get { return true; } }
        public bool BtnBackEnabled { get { return true; } }

        public bool BtnNextClicked()
        {
            SetupInfo.SetSetupInfo(SelectedInstall);
            return true;
        }

        public bool BtnBackClicked()
        {
            return true;
        }

        /// <summary>
        /// A folder that DiscoveryHelper accepts as a valid install is appended to
        /// AppHelper.CFTInstalls and the list is rebound. Otherwise the path is reported in the
        /// status bar and the list is left as it was.
        /// </summary>
        private void cmdBrowse_Click(object sender, EventArgs e)
        {
            string selectedPath;
            using (var fbd = new FolderBrowserDialog())
            {
                fbd.ShowDialog();
                selectedPath = fbd.SelectedPath;
            }

            var cftInstall = DiscoveryHelper.Create(selectedPath);
            if (cftInstall != null && cftInstall.IsValid)
            {
                AppHelper.CFTInstalls.Add(cftInstall);
                olv.SetObjects(AppHelper.CFTInstalls);
                olv.Update();
            }
            else
            {
                AppHelper.SetStatusText("Path " + selectedPath + " is not a PrireNia Secure Cloud Fax OSA install");
            }

            AppHelper.UpdateButtonState();
        }

        private void dgvInstalls_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            AppHelper.UpdateButtonState();
        }

        private void olv_SelectedIndexChanged(object sender, EventArgs e)
        {
            AppHelper.UpdateButtonState();
        }

        private void olv_Click(object sender, EventArgs e)
        {
            AppHelper.UpdateButtonState();
        }
    }
}
