/*
 * Lets the user choose install, update or uninstall through three check boxes that act like radio
 * buttons. Checking one clears the other two, stores the choice in SetupInfo.WizardType, passes it
 * to AppHelper.LoadWizard and calls OsaSetupControl.WaitForNextClick. Every change then refreshes
 * the wizard buttons. Clicking a heading label toggles its check box, so the same handlers run.
 */
using System;
using System.Windows.Forms;


namespace ZaltaVel.Setup
{
    public partial class ctrl_WizardTypeSelect : UserControl, ISetupCtrl
    {
        public ctrl_WizardTypeSelect()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // No guard here, so each call resets the status text and sets InitCalled.
            AppHelper.SetStatusText("Status: Select an installation action.");
            this.InitCalled = true;
        }
        public bool InitCalled { get; private set; }
        public bool CanLoad { get { return true; } }
        public bool BtnNextVisible { get { return true; } }
        public bool BtnNextEnabled
        {
            get
            {
                // Next is enabled when any box is checked. Each read of this property while a
                // choice exists also calls WaitForNextClick, so reading it has a side effect.
                var returnValue = chkNewInstall.Checked ||  chkUninstall.Checked || chkUpdate.Checked;
                if (returnValue)
                    OsaSetupControl.WaitForNextClick(this);
                return returnValue;
            }
        }
        public bool BtnBackVisible { get { return true; } }
        public bool BtnBackEnabled { get { return true; } }



        public bool BtnNextClicked()
        {
            // Nothing to do here, the controls themselves are handling the next
            return true;
        }

        public bool BtnBackClicked()
        {
            return true;
        }

        /// <summary>
        /// Switching from Update to Install: clearing chkUpdate fires its handler, which skips its
        /// branch and only refreshes the buttons; this handler then sets WizardType. Unchecking the
        /// current box leaves WizardType at its last value, and Next becomes disabled because no
        /// box is checked.
        /// </summary>
        private void chkNewInstall_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkNewInstall.Checked)
            {
                this.chkUninstall.Checked = false;
                this.chkUpdate.Checked = false;
                Setup.SetupInfo.WizardType = WizardType.Install;
                AppHelper.LoadWizard(Setup.SetupInfo.WizardType);
                AppHelper.SetStatusText("Installation type:  Install new PrireNia Secure Cloud Fax OSA App. Hit Next to Continue.");
                OsaSetupControl.WaitForNextClick(this);
            }
            AppHelper.UpdateButtonState();
        }

        private void chkUpdate_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkUpdate.Checked)
            {
                this.chkUninstall.Checked = false;
                this.chkNewInstall.Checked = false;
                Setup.SetupInfo.WizardType = WizardType.Update;
                AppHelper.LoadWizard(Setup.SetupInfo.WizardType);
                AppHelper.SetStatusText("Installation type:  Repair or Update an existing PrireNia Secure Cloud Fax OSA installation. Hit Next to Continue.");
                OsaSetupControl.WaitForNextClick(this);
            }
            AppHelper.UpdateButtonState();
        }

        private void chkUninstall_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chkUninstall.Checked)
            {
                this.chkNewInstall.Checked = false;
                this.chkUpdate.Checked = false;
                Setup.SetupInfo.WizardType = WizardType.UnInstall;
                AppHelper.LoadWizard(Setup.SetupInfo.WizardType);
                AppHelper.SetStatusText("Installation type:  Uninstall a PrireNia Secure Cloud Fax OSA installation. Hit Next to Continue.");
                OsaSetupControl.WaitForNextClick(this);

            }
            AppHelper.UpdateButtonState();
        }

        private void lblInstall_Click(object sender, EventArgs e)
        {
            // Toggling raises CheckedChanged, so clicking the label of a checked option unchecks
            // it.
            this.chkNewInstall.Checked = !this.chkNewInstall.Checked;

        }

        private void lblUpdate_Click(object sender, EventArgs e)
        {
            this.chkUpdate.Checked = !this.chkUpdate.Checked;
        }

        private void lblUninstall_Click(object sender, EventArgs e)
        {
            this.chkUninstall.Checked = !this.chkUninstall.Checked;
        }
    }
}
