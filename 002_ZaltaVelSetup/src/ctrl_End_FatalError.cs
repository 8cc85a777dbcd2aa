/*
 * Shows the wizard's fatal-error page. The first Init fills a read-only status box with
 * AppHelper's fatal description and the exception text. All wizard navigation is hidden, so the
 * page's own Clean Up and Exit buttons are the only way forward. Clean Up branches on the wizard
 * type stored in SetupInfo; for an install it empties the base folder and then removes the log
 * folder if nothing is left in it. The background-worker handlers write progress and completion
 * messages to the same status box and to the shared status line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
    public partial class ctrl_End_FatalError : UserControl, ISetupCtrl
    {
        /// <summary>
        /// Written only by the worker-completion handler, which sets it to true when the work
        /// finished without an error.
        /// </summary>
        private bool _deployDone = false;

        public ctrl_End_FatalError()
        {            
            InitializeComponent();
        }

        public void Init()
        {
            
            // Set before the guard so the status line is refreshed on every visit, while the log
            // text below is written only once.
            AppHelper.SetStatusText("Status: A Fatal error has occurred.");
            if(InitCalled) 
                return;
            this.InitCalled = true;
            this.txtStatus.Text = AppHelper.FatalDescription;
            // FatalError has ToString called on it directly, so it must be set before this page is
            // initialised.
            this.txtStatus.AppendText(Environment.NewLine + AppHelper.FatalError.ToString());
        }

        public bool InitCalled { get; private set; }
        /// <summary>
        /// The page can always be shown, and both Next and Back are hidden and disabled, which
        /// leaves Clean Up and Exit as the only actions.
        /// </summary>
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



        private void btnStart_Click(object sender, EventArgs e)
        {
        }

        private void bkworker_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private bool DeployFileDb()
        {
            return true;
        }

        private bool VerifySqlDb()
        {
            // A failed connection returns false without checking the schema; otherwise the result
            // is whatever the schema check returns.
            if (!CheckConnection())
                return false;
            return VerifySchema();
        }

        private bool CreateSqlDb()
        {
            // Steps run in order and stop at the first false: connect, confirm the database is
            // empty, deploy the schema, then verify it, so a schema is only deployed after the
            // emptiness check passes.
            if (!CheckConnection())
                return false;
            if (!VerifyEmpty())
                return false;
            if (!DeploySchema())
                return false;
            return VerifySchema();
        }

        private bool CheckConnection()
        {
            return false;
        }

        private bool VerifyEmpty()
        {
            return true;
        }


        private bool VerifySchema()
        {
            return false;
        }

        private bool DeploySchema()
        {
            return true;
        }

        private bool CheckDestinationBinaries(List<string> folderNames, ref int progress)
        {
            return false;
        }

        private void bkworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The `is string` test already rejects null; any other kind of user state is ignored.
            if (e.UserState != null && e.UserState is string)
            {
                txtStatus.AppendText((string)e.UserState + Environment.NewLine);
                AppHelper.SetStatusText(e.UserState.ToString());
            }
        }

        private void bkworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An error takes precedence over a result, so a string result is shown only when no
            // error occurred.
            _deployDone = e.Error == null;
            if (e.Error != null)
            {
                txtStatus.AppendText(e.Error.ToString());
                AppHelper.SetStatusText(e.Error.ToString());
            }
            else if (e.Result != null && e.Result is string)
            {
                txtStatus.AppendText(((string)e.Result) + Environment.NewLine);
                AppHelper.SetStatusText(e.Result.ToString());
            }
            // Called last so the wizard buttons reflect the final state.
            AppHelper.UpdateButtonState();
        }



        private void cmdExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void cmdCleanUp_Click(object sender, EventArgs e)
        {
            // Wizard types not listed here make Clean Up do nothing.
            switch (Setup.SetupInfo.WizardType)
            {
                case WizardType.Install:
                    RemoveFolder();
                    break;
                case WizardType.Update:
                    RevertUpgrade();
                    break;
                case WizardType.UnInstall:
                    RevertUnInstall();
                    break;
            }
        }

        /// <summary>
        /// Only the top-level entries of the base folder are deleted: subfolders recursively, files
        /// singly. The base folder itself is kept. Each entry is logged before it is deleted, so if
        /// a delete throws, the last "Deleting" line names that entry.
        /// </summary>
        private void RemoveFolder()
        {
            // Remove the content of the base folder
            DirectoryInfo parent = new DirectoryInfo(Setup.SetupInfo.BaseFolder);
            if (parent.Exists)
            {
                FileSystemInfo[] fileSystemEntries = parent.GetFileSystemInfos("*", SearchOption.TopDirectoryOnly);
                foreach (FileSystemInfo entry in fileSystemEntries)
                {
                    txtStatus.AppendText(Environment.NewLine + "Deleting " + entry.FullName);
                    if (entry is DirectoryInfo)
                        ((DirectoryInfo)entry).Delete(true);
                    else
                        ((FileInfo)entry).Delete();
                }
            }
            // Remove log folder if empty
            DirectoryInfo logFolder = new DirectoryInfo(Setup.SetupInfo.LogFolder);
            // Directory.Delete is non-recursive, hence the empty check. If the log folder lies
            // under the base folder, the loop above has already removed it and Exists is false.
            if (logFolder.Exists && logFolder.GetFileSystemInfos().Length == 0)
            {
                txtStatus.AppendText(Environment.NewLine + "Deleting " + Setup.SetupInfo.LogFolder);
                Directory.Delete(Setup.SetupInfo.LogFolder);
            }
        }
    }
}
