/*
 * Wizard page that stops the Windows service held in SetupInfo.WindowsService, and it only loads
 * when that service exists and is running or start-pending. The button caption doubles as its
 * state: "Stop Service" sends a stop request and switches to "Verify", while "Verify" checks the
 * status and switches back if the service is still running. Next is enabled once the service
 * reports stopped or not installed.
 */
using System;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
    public partial class ctrl_ServiceControl_Stop : UserControl, ISetupCtrl
    {
        public ctrl_ServiceControl_Stop()
        {
            InitializeComponent();
        }

        public void Init()
        {
            AppHelper.SetStatusText("Status: Ready to Stop the service.");

            // The status line is reset on each visit, but the status probe and caption changes
            // happen only on the first.
            if (InitCalled) { return; }
            InitCalled = true;

            var status = SvcHelper.GetStatus(SetupInfo.WindowsService);
            // When the service is already missing or stopped there is nothing to stop, so the
            // button becomes a status check.
            if (status == CftServiceStatus.NonInstalled)
            {
                AppHelper.SetStatusText("Status: It appears that the service isn't installed.  Click Next to continue.");
                cmdStart.Text = "Verify";
            }

            if (status == CftServiceStatus.Stopped)
            {
                AppHelper.SetStatusText("Status: It appears that the service is already stopped.  Click Next to continue.");
                cmdStart.Text = "Verify";
            }

            AppHelper.UpdateButtonState();

        }

        public bool InitCalled { get; private set; }
        /// <summary>
        /// Reads the service status once for each accepted state, Running or StartPending.
        /// </summary>
        public bool CanLoad { get { return SetupInfo.WindowsService != null && (SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.Running || SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.StartPending); } }
        public bool BtnNextVisible { get { return true; } }

        public bool BtnNextEnabled
        {
            get
            {
                // Also calls OsaSetupControl.WaitForNextClick each time it returns true.
                if (SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.Stopped || SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.NonInstalled)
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
            // The status is read once before the caption branches, and every later check in this
            // method uses this value.
            var status = SvcHelper.GetStatus(SetupInfo.WindowsService);
            if (status == CftServiceStatus.NonInstalled)
            {
                AppHelper.SetStatusText("Status: Click Next to continue.");
                AppHelper.UpdateButtonState();
                cmdStart.Text = "Verify";

                return;
            }

            if (cmdStart.Text == "Stop Service")
            {
                cmdStart.Text = "Verify";

                // Any error from Stop is ignored here; the next Verify click reports whether the
                // service actually stopped.
                try
                {
                    SetupInfo.WindowsService.Stop();
                }
                catch (Exception)
                {
                    // Do nothing.
                }

                AppHelper.SetStatusText("Status: Stopping service.");
                return;
            }

            // A status such as StartPending matches none of the checks below, which leaves the
            // caption and status text unchanged.
            if (cmdStart.Text == "Verify")
            {
                SetupInfo.WindowsService.Refresh();

                if (status == CftServiceStatus.Stopped)
                {
                    AppHelper.SetStatusText("Status: The service has stopped.  Click Next to continue.");
                }

                if (status == CftServiceStatus.Running)
                {
                    AppHelper.SetStatusText("Status: The service has not stopped yet.  Click Stop Service to try again.");
                    cmdStart.Text = "Stop Service";
                }

                if (status == CftServiceStatus.StopPending)
                {
                    AppHelper.SetStatusText("Status: The service is stopping.  Click Verify to check again.");
                }

                AppHelper.UpdateButtonState();
            }
        }
    }
}
