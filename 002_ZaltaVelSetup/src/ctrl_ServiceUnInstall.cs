/*
 * Wizard page that removes the Windows service for server installs. The button caption serves as
 * the step: "Uninstall" deletes the service by SetupInfo.WindowsServiceName and switches to
 * "Verify", and "Verify" rechecks SetupInfo.WindowsServiceStatus, switching back if the service
 * still exists. Next is enabled only once that status reads NonInstalled.
 */
using System;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
    public partial class ctrl_ServiceUnInstall : UserControl, ISetupCtrl
    {
        private bool _deployDone;

        public ctrl_ServiceUnInstall()
        {
            InitializeComponent();
        }

        public void Init()
        {
            AppHelper.SetStatusText("Status: UnInstall service.");

            // The status text is set on every visit, but the already-uninstalled check runs only
            // on the first.
            if (InitCalled) { return; }
            InitCalled = true;

            if (SetupInfo.WindowsServiceStatus == CftServiceStatus.NonInstalled)
            {
                AppHelper.SetStatusText("Status: It appears that the service is already uninstalled.  Click Next to continue.");
                cmdStart.Text = "Verify";
            }

            AppHelper.UpdateButtonState();

        }

        public bool InitCalled { get; private set; }
        /// <summary>
        /// The page is shown only for server installs.
        /// </summary>
        public bool CanLoad { get { return (SetupInfo.ServerInstall); } }
        public bool BtnNextVisible { get { return true; } }

        public bool BtnNextEnabled
        {
            get
            {
                // Also calls OsaSetupControl.WaitForNextClick each time it returns true.
                if (SetupInfo.WindowsServiceStatus == CftServiceStatus.NonInstalled)
                {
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
            return true;
        }

        public bool BtnBackClicked()
        {
            return true;
        }

        private void cmdStart_Click(object sender, EventArgs e)
        {
            // A service that is already gone needs no delete, so the page goes straight to the
            // verified state.
            if (SetupInfo.WindowsServiceStatus == CftServiceStatus.NonInstalled)
            {
                AppHelper.SetStatusText("Status: The service is uninstalled.  Click Next to continue.");
                AppHelper.UpdateButtonState();
                cmdStart.Text = "Verify";

                return;
            }

            if (cmdStart.Text == "Uninstall")
            {
                cmdStart.Text = "Verify";

                // The result of the delete is not checked here; the Verify click reads the service
                // status to confirm it.
                SvcHelper.ServiceDelete(SetupInfo.WindowsServiceName, "");

                AppHelper.SetStatusText("Status: Uninstalled service.");
                return;
            }

            if (cmdStart.Text == "Verify")
            {
                if (SetupInfo.WindowsServiceStatus != CftServiceStatus.NonInstalled)
                {
                    AppHelper.SetStatusText("Status: The service does not appear to be uninstalled.  Click Uninstall to try again.");
                    cmdStart.Text = "Uninstall";
                }
                else
                {
                    AppHelper.SetStatusText("Status: The service has successfully uninstalled!");
                }

                AppHelper.UpdateButtonState();
            }
        }
    }
}
