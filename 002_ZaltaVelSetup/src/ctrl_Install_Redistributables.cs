/*
 * Wizard page that installs the runtime installers listed in _redistributables. The page shows
 * only while a check finds something missing, and Next unlocks once every check passes. Start runs
 * each installer one at a time on a BackgroundWorker, with progress lines going to the status log.
 * When the worker finishes, the checks run again to decide the outcome.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.CodeDom.Compiler;


namespace ZaltaVel.Setup
{
    public class ctrl_Install_Redistributables : UserControl, ISetupCtrl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cmdStart;
        private System.Windows.Forms.TextBox txtStatus;
        private System.ComponentModel.BackgroundWorker bkw_Installer;

        /// <summary>
        /// Each platform entry holds an installer file name and its argument string. Both the x64
        /// and x86 entries must pass their checks before the page counts as done.
        /// </summary>
        public List<Dependency> _redistributables = new List<Dependency>()
        {
            new Dependency(".NET 5 Runtime",
                new DependencyPlatform(Platform.x64, "dotnet-runtime-5.0.17-win-x64.exe","/install /quiet /norestart /log \"{0}\"", true),
                new DependencyPlatform(Platform.x86,"dotnet-runtime-5.0.17-win-x86.exe","/install /quiet /norestart /log \"{0}\"", true)
                        
                )
           
        };

        public ctrl_Install_Redistributables()
        {
            
            InitializeComponent();
        }

        #region interface implementation
        public bool InitCalled { get; private set; }
        /// <summary>
        /// CanLoad and BtnNextEnabled are opposites. Each read re-runs every install check.
        /// </summary>
        public bool CanLoad => !AreDependenciesInstalled();
        public bool BtnNextVisible => true;
        public bool BtnNextEnabled => AreDependenciesInstalled();
        public bool BtnBackVisible => false;
        public bool BtnBackEnabled { get; private set; }

        public bool BtnNextClicked()
        {
            return true;
        }

        public bool BtnBackClicked()
        {
            return true;
        }
        #endregion

        #region public methods

        /// <summary>
        /// InitCalled makes this run only once per control, even if the wizard calls it again.
        /// </summary>
        public void Init()
        {
            if (!InitCalled)
            {
                InitCalled = true;

                AppHelper.UpdateButtonState();
                if (BtnNextEnabled)
                {
                    AppHelper.SetStatusText("All of the required dependencies are installed.  Press Next to continue...");
                }
            }
        }
        #endregion

        /// <summary>
        /// The loop does not stop at the first failure, so CheckInstall runs on every platform
        /// entry. An empty list counts as installed.
        /// </summary>
        private bool AreDependenciesInstalled()
        {
           bool result = true;

           
           foreach(var item in _redistributables)
           {
                
                foreach(var plat in item.Platforms)
                {
                    if (!plat.CheckInstall())
                    {
                        result = false;
                    }
                }
           }
            


            return result;
        }
        

        #region UI Events
        private void cmdStart_Click(object sender, EventArgs e)
        {
            

            // Disabling Start and checking IsBusy stop a second run, since RunWorkerAsync throws
            // while the worker is busy.
            if (!bkw_Installer.IsBusy)
            {
                cmdStart.Enabled = false;
                bkw_Installer.RunWorkerAsync();
            }
        }
        #endregion

        #region worker


        /// <summary>
        /// Runs off the UI thread, so UI updates go through ReportProgress. An exception thrown
        /// here, such as a missing installer file, reaches RunWorkerCompleted as e.Error.
        /// </summary>
        private void bkw_Installer_DoWork(object sender, DoWorkEventArgs e)
        {

            foreach (var dep in _redistributables)
            {
                foreach(var plat in dep.Platforms)
                {
                    // Reads IsInstalled instead of calling CheckInstall again.
                    if (!plat.IsInstalled)
                    {

                        string fileName = plat.FileName;
                        // For example, the x64 entry resolves to DependencyFolder\.NET 5
                        // Runtime\dotnet-runtime-5.0.17-win-x64.exe.
                        string path = Path.Combine(SetupInfo.DependencyFolder, dep.Name, fileName);
                        bkw_Installer.ReportProgress(0, "Installing " + dep.Name + " - " + plat.Platform.ToString());

                        using (Process redistProcess = Process.Start(path, plat.Args))
                        {
                            // Waiting here keeps the installers strictly one after another.
                            // RanInstall is set once the process exits, whatever its exit code.
                            redistProcess.WaitForExit();
                            plat.RanInstall = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs on the UI thread, so it can write to txtStatus directly.
        /// </summary>
        private void bkw_Installer_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            
            if (e.UserState != null && e.UserState is string)
            {
                txtStatus.AppendText((string) e.UserState  + Environment.NewLine);
                AppHelper.SetStatusText(e.UserState.ToString());
            }
        }
        private void bkw_Installer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            cmdStart.Enabled = true;
       
            if (e.Error != null)
            {
                txtStatus.AppendText(e.Error.ToString());
                AppHelper.SetStatusText(e.Error.ToString());
                AppHelper.SetErrorControl(e.Error, txtStatus.Text);
            }

            else
            {
                string status;

                // Success is judged by checking the installs again, not by how the installers
                // exited.
                if (AreDependenciesInstalled())
                {
                    status = "Install complete";
                    AppHelper.SetStatusText("All of the required dependencies are installed.  Press Next to continue...");
                }
                else
                {
                    status = "Error: Install process completed, but the dependencies are not installed.";
                }
       

                txtStatus.AppendText(status + Environment.NewLine);
            }

            // Runs after both branches, so the Next button reflects the latest check.
            AppHelper.UpdateButtonState();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdStart = new System.Windows.Forms.Button();
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.bkw_Installer = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(46, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(503, 23);
            this.label2.TabIndex = 43;
            this.label2.Text = "Click Start to start install Dependencies.";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(27, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(202, 20);
            this.label5.TabIndex = 42;
            this.label5.Text = "Installing Dependencies";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(46, 125);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 41;
            this.label1.Text = "Status Log:";
            // 
            // cmdStart
            // 
            this.cmdStart.Location = new System.Drawing.Point(49, 82);
            this.cmdStart.Name = "cmdStart";
            this.cmdStart.Size = new System.Drawing.Size(90, 29);
            this.cmdStart.TabIndex = 40;
            this.cmdStart.Text = "Start";
            this.cmdStart.UseVisualStyleBackColor = true;
            this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
            // 
            // txtStatus
            // 
            this.txtStatus.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.txtStatus.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtStatus.Location = new System.Drawing.Point(49, 141);
            this.txtStatus.Multiline = true;
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtStatus.Size = new System.Drawing.Size(475, 124);
            this.txtStatus.TabIndex = 39;
            // 
            // bkw_Installer
            // 
            this.bkw_Installer.WorkerReportsProgress = true;
            this.bkw_Installer.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bkw_Installer_DoWork);
            this.bkw_Installer.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bkw_Installer_ProgressChanged);
            this.bkw_Installer.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bkw_Installer_RunWorkerCompleted);
            // 
            // ctrl_Install_Redistributables
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdStart);
            this.Controls.Add(this.txtStatus);
            this.Name = "ctrl_Install_Redistributables";
            this.Size = new System.Drawing.Size(655, 337);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
