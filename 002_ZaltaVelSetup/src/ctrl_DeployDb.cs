/*
 * Runs database deployment or checking on a BackgroundWorker when Start is clicked, and shows each
 * progress message in a read-only log and the status bar. The worker picks its path from
 * SetupInfo.WizardType and SetupInfo.DbInstallType. For a new SQL database it requires an empty
 * database, runs every .sql script in the extracted Db folder, then checks for the expected
 * tables. For an existing database it checks the tables and compares the stored version with the
 * installer's; an update first runs only the scripts newer than that version. The completion
 * handler sets the flag that BtnNextEnabled returns to the wizard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.ServiceProcess;
using ZaltaVel.Setup;

namespace ZaltaVel.Setup
{
    /// <summary>
    /// Acts as an ISetupCtrl wizard page: Back is hidden and disabled, Next is always shown, and
    /// both click hooks accept without further checks.
    /// </summary>
    public class ctrl_DeployDb : UserControl, ISetupCtrl
    {
        /// <summary>
        /// Written only by the completion handler, so it stays false and Next stays disabled until
        /// a run has finished.
        /// </summary>
        private bool _deployDone = false;

        private IContainer components = null;
        private Label label2;
        private Label label5;
        private Label label1;
        private Button cmdStart;
        private TextBox txtStatus;
        /// <summary>
        /// DoWork runs off the UI thread, while ProgressChanged and RunWorkerCompleted come back on
        /// it, so only those two handlers touch txtStatus.
        /// </summary>
        private BackgroundWorker bkworker;

        public ctrl_DeployDb()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // The status text is set on every visit; only the InitCalled flag is limited to the
            // first call.
            AppHelper.SetStatusText("Status: Database Final setup and check.");

            if (InitCalled)
                return;

            InitCalled = true;
        }

        public bool InitCalled { get; private set; }

        /// <summary>
        /// Setting of False disables control from showing or loading. 
        /// </summary>
        public bool CanLoad
        {
            get { return true; }
        }
        public bool BtnNextVisible
        {
            get { return true; }
        }
        public bool BtnNextEnabled
        {
            // Next becomes enabled only after a worker run has completed without throwing.
            get { return _deployDone; }
        }

        public bool BtnBackVisible
        {
            get { return false; }
        }
        public bool BtnBackEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true so the wizard moves on without any check from this page.
        /// </summary>
        public bool BtnNextClicked()
        {
            return true;
        }

        public bool BtnBackClicked()
        {
            return true;
        }

        /// <summary>
        /// Does the same steps as cmdStart_Click and differs only in the status text it sets.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            // RunWorkerAsync throws InvalidOperationException while a run is active, so a click
            // during a run does nothing.
            if (!bkworker.IsBusy)
            {
                // Clearing the log means each run shows only its own messages.
                txtStatus.Text = String.Empty;
                bkworker.RunWorkerAsync();
                cmdStart.Enabled = false;
                AppHelper.SetStatusText("Running...");
            }
        }

        private void cmdStart_Click(object sender, EventArgs e)
        {
            if (!bkworker.IsBusy)
            {
                txtStatus.Text = String.Empty;
                bkworker.RunWorkerAsync();
                cmdStart.Enabled = false;
                AppHelper.SetStatusText("Status: Running...");
            }
        }


        /// <summary>
        /// Runs on the worker thread, so all output goes through ReportProgress. e.Result passes
        /// "Success" or "Failed" to the completion handler, and some successful paths leave it
        /// null, in which case the handler adds no result line.
        /// </summary>
        private void bkworker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Uninstall leaves databases untouched and reports success at once.
            if (SetupInfo.WizardType == WizardType.UnInstall)
            {
                bkworker.ReportProgress(100, "Success: Uninstall does not remove or modify databases.");
                e.Result = "Success";
                return;
            }


            // New SQL install: CreateNewMSSqlDb tests the connection, requires a database with no
            // tables, runs all scripts and then checks the schema.
            if (SetupInfo.WizardType == WizardType.Install && SetupInfo.DbInstallType == DbInstallType.Sql_New)
            {
                bkworker.ReportProgress(100, "Starting deploy/verification of SQL Db.");

                if (CreateNewMSSqlDb())
                {
                    bkworker.ReportProgress(100, "Success: Completed deploy/verification of SQL Db.");
                    e.Result = "Success";
                }
                else
                {
                    bkworker.ReportProgress(100, "Failed deploy/verification of SQL Db.");
                    e.Result = "Failed";
                }
            }
            else if (SetupInfo.WizardType == WizardType.Install && SetupInfo.DbInstallType == DbInstallType.Sql_Existing)
            {
                // Existing SQL install runs no scripts: the database must already hold the
                // expected tables and the installer's DatabaseVersionInt. On success e.Result
                // stays null.
                bkworker.ReportProgress(50, "Starting deploy/verification of SQL Db.");

                if (!CheckMSSqlDbSchema())
                {
                    bkworker.ReportProgress(100, "Failed deploy/verification of SQL Db.");
                    e.Result = "Failed";
                    return;
                }

                try
                {
                    var prev = SqlHelper.GetDbVersion(SetupInfo.ConnStr);
                    var curr = SetupInfo.InstallerVersion;

                    // Any difference fails, whether the database is older or newer than the
                    // installer.
                    if (prev.DatabaseVersionInt != curr.DatabaseVersionInt)
                    {
                        bkworker.ReportProgress(100, "Database version " + prev.AssemblyVersion.ToString() + " and installer version " +
                        curr.AssemblyVersion.ToString() + " are not compatible.");
                        e.Result = "Failed";
                        return;
                    }
                }
                catch (Exception ex)
                {
                    bkworker.ReportProgress(100, "Failed to check DB version. " + ex.Message);
                    e.Result = "Failed";
                    return;
                }
            }
            else if (SetupInfo.WizardType == WizardType.Install && SetupInfo.DbInstallType == DbInstallType.File)
            {
                // A file database has no deploy steps in this class, so this path always ends in
                // "Failed".
                bkworker.ReportProgress(100, "Failed deploy/verification of File Db at " + SetupInfo.File_Db + ".");
                e.Result = "Failed";

            }
            else if (SetupInfo.WizardType == WizardType.Update && SetupInfo.DbInstallType == DbInstallType.Sql_Existing)
            {
                // Update: verify the current schema and stop if the versions already match.
                // Otherwise run the newer scripts, then verify the schema and version again.
                bkworker.ReportProgress(50, "Starting deploy/verification of SQL Db.");

                if (!CheckMSSqlDbSchema())
                {
                    bkworker.ReportProgress(100, "Failed deploy/verification of SQL Db.");
                    e.Result = "Failed";
                    return;
                }

                try
                {
                    var prev = SqlHelper.GetDbVersion(SetupInfo.ConnStr);
                    var curr = SetupInfo.InstallerVersion;

                    if (prev.DatabaseVersionInt == curr.DatabaseVersionInt)
                    {
                        bkworker.ReportProgress(100, "Database and installer versions are the same.  No DB upgrade needed.");
                        // Leaves e.Result unset, so the completion handler adds nothing beyond the
                        // messages already logged.
                        return;
                    }
                }
                catch (Exception)
                {

                }

                // If reading the version threw, the empty catch lets control reach this point, and
                // the upgrade runs as though the versions differed.
                bkworker.ReportProgress(50, "Starting deploy of SQL Db upgrade.");

                if (!DeployUpgradeMSSqlDbSchema())
                {
                    bkworker.ReportProgress(100, "Failed deploy/verification of SQL Db upgrade.");
                    e.Result = "Failed";
                    return;
                }

                // The upgraded database must pass the same table check and must now match the
                // installer's DatabaseVersionInt. If the scripts leave the recorded version
                // behind, the update fails here.
                bkworker.ReportProgress(50, "Starting deploy/verification of SQL Db.");


                if (!CheckMSSqlDbSchema())
                {
                    bkworker.ReportProgress(100, "Failed deploy/verification of SQL Db.");
                    e.Result = "Failed";
                    return;
                }

                try
                {
                    var prev = SqlHelper.GetDbVersion(SetupInfo.ConnStr);
                    var curr = SetupInfo.InstallerVersion;

                    if (prev.DatabaseVersionInt != curr.DatabaseVersionInt)
                    {
                        bkworker.ReportProgress(100, "Database version " + prev.AssemblyVersion.ToString() + " and installer version " +
                        curr.AssemblyVersion.ToString() + " are not compatible.");
                        e.Result = "Failed";
                        return;
                    }
                }
                catch (Exception ex)
                {
                    bkworker.ReportProgress(100, "Failed to check DB version. " + ex.Message);
                    e.Result = "Failed";
                    return;
                }

            }
            else
            {
                // Any other pairing, such as Update with a new SQL or file database, has no
                // action.
                bkworker.ReportProgress(100, "Failed deploy/verification of Database.  No valid actions were run.");
                e.Result = "Failed";
            }
        }

        /// <summary>
        /// Runs on the UI thread. The percentage is ignored, and only string states are shown, in
        /// both the log and the status bar.
        /// </summary>
        private void bkworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null && e.UserState is string)
            {
                txtStatus.AppendText((string)e.UserState + System.Environment.NewLine);
                AppHelper.SetStatusText(e.UserState.ToString());
            }
        }

        private void bkworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Next is enabled whenever DoWork returned without throwing.
            _deployDone = (e.Error == null);

            // A thrown exception and a "Failed" result both go to the error display. For "Failed"
            // a generic exception is built, because the worker's own messages are already in the
            // log.
            if (e.Error != null || (e.Result is string && (string)e.Result == "Failed"))
            {
                Exception ex;

                if (e.Error == null)
                {
                    ex = new Exception("An error has occured");
                }
                else
                {
                    ex = e.Error;
                }

                txtStatus.AppendText(ex.ToString());
                AppHelper.SetStatusText(ex.ToString());
                // The full log text is passed along with the exception.
                AppHelper.SetErrorControl(ex, txtStatus.Text);


            }
            else if (e.Result != null && e.Result is string)
            {
                // Only a non-null string result, such as "Success", is appended here.
                txtStatus.AppendText((string)e.Result + System.Environment.NewLine);
                AppHelper.SetStatusText(e.Result.ToString());
            }

            // Called on every completion, whether the run succeeded or failed.
            AppHelper.UpdateButtonState();
        }


        /// <summary>
        /// Returns true only when SqlHelper.TestConnection returns null. That call reports failure
        /// by returning an exception, and a thrown one is caught as well.
        /// </summary>
        private bool CheckAnyConnection()
        {
            try
            {
                bkworker.ReportProgress(20, "Testing Connection.");

                Exception ex = null;

                // A file database is never tested: an exception is created directly, so this check
                // always fails in that case.
                if ((SetupInfo.DalType == "File" || SetupInfo.DbInstallType == DbInstallType.File ))
                {
                        ex = new Exception("Attempted Sqllite.");
                }
                else
                {
                    ex = SqlHelper.TestConnection(SetupInfo.ConnStr);
                }
                if (ex == null)
                {
                    bkworker.ReportProgress(20, "SQL Connection Verified.  DB exists.");
                    return true;
                }
                else
                {
                    bkworker.ReportProgress(90, "Database Connection Error: " + ex.Message);
                    return false;
                }

            }
            catch (Exception ex)
            {
                bkworker.ReportProgress(90, "Error during validation:  " + ex.Message + ".  Verification Failed.");
                return false;
            }

        }

        /// <summary>
        /// Tests the connection first, then requires that the table list contains both
        /// FaxInfoInbound and FaxInfoOutbound; other tables may also exist.
        /// </summary>
        private bool CheckMSSqlDbSchema()
        {
            if (!CheckAnyConnection())
                return false;

            try
            {
                var tableNames = SqlHelper.GetTableNames(SetupInfo.ConnStr);

                if (tableNames.Count > 0 && tableNames.Contains("FaxInfoInbound") && tableNames.Contains("FaxInfoOutbound"))
                {
                    bkworker.ReportProgress(90, "Expected SQL schema exists.  Verification Complete.");
                    return true;
                }
                else
                {
                    bkworker.ReportProgress(90, "Expected SQL schema is missing.  Verification Failed.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                bkworker.ReportProgress(90, "Error during validation:  " + ex.Message + ".  Verification Failed.");
                return false;
            }

        }

        /// <summary>
        /// Passes only for a database with zero tables, so the create scripts never run over
        /// existing tables.
        /// </summary>
        private bool CheckMSSqlDbEmpty()
        {
            if (!CheckAnyConnection())
                return false;

            try
            {
                if (SqlHelper.GetTableNames(SetupInfo.ConnStr).Count == 0)
                {
                    return true;
                }
                else
                {
                    bkworker.ReportProgress(90, "SQL DB contains tables.  Deploy Failed.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                bkworker.ReportProgress(90, "Error during validation:  " + ex.Message + ".  Verification Failed.");
                return false;
            }

        }

        /// <summary>
        /// Each step stops the chain on false. The connection test also runs inside
        /// CheckMSSqlDbEmpty and CheckMSSqlDbSchema, so its message appears in the log more than
        /// once.
        /// </summary>
        private bool CreateNewMSSqlDb()
        {
            if (!CheckAnyConnection())
                return false;

            if (!CheckMSSqlDbEmpty())
                return false;

            if (!DeployNewMSSqlDbSchema())
                return false;

            return CheckMSSqlDbSchema();
        }

        /// <summary>
        /// A .sql name that is not Major.Minor makes IsOverCurrentDbVersionMsSQL catch the parse
        /// error and return false, so that file is left out and the upgrade does not fail. An empty
        /// list returns true with nothing run.
        /// </summary>
        private bool DeployUpgradeMSSqlDbSchema()
        {
            // The ToList after the version filter compares every file before any script runs, so
            // each is checked against the pre-upgrade version. Files then run in version order:
            // "9.0.sql" before "10.0.sql".
            var files = Directory.GetFiles(Path.Combine(SetupInfo.ExtractFolder, "Db")).ToList()
                .Where(i => Path.GetExtension(i).ToLower() == ".sql").ToList()
                .Where(i => IsOverCurrentDbVersionMsSQL(Path.GetFileName(i))).ToList()
                .Select(i => i.ToLower()).OrderBy(ScriptVersion).ToList();

            // This message is sent even when no file was selected.
            bkworker.ReportProgress(30, "Sql Create Script found.  Loading.");


            // The first failing script stops the run; scripts that already ran are not undone.
            foreach (var file in files)
            {
                if (!RunMSSqlDbScript(file))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// No filter guards ScriptVersion here, so a .sql name that is not Major.Minor throws
        /// during ordering. That exception leaves DoWork and reaches the completion handler as
        /// e.Error, as does a missing Db folder.
        /// </summary>
        private bool DeployNewMSSqlDbSchema()
        {
            // Runs every .sql file in the Db folder regardless of version, in the same version
            // order as the upgrade.
            var files = Directory.GetFiles(Path.Combine(SetupInfo.ExtractFolder, "Db")).ToList()
                .Where(i => Path.GetExtension(i).ToLower() == ".sql").ToList()
                .Select(i => i.ToLower()).OrderBy(ScriptVersion).ToList();

            bkworker.ReportProgress(30, "Sql Create Script found.  Loading.");


            foreach (var file in files)
            {
                if (!RunMSSqlDbScript(file))
                    return false;
            }

            return true;

        }

        /// <summary>
        /// Reads the file and splits it into batches, then sends each batch to SqlHelper.RunBatch
        /// in order. Returns false on a read error and on the first batch that returns false or
        /// throws.
        /// </summary>
        private bool RunMSSqlDbScript(string file)
        {
            bkworker.ReportProgress(50, "Running MS Sql Script: " + file);


            List<string> script = null;

            try
            {
                string content = File.ReadAllText(file);
                var batchSeparator = "GO";
                // Splits only on separator lines that hold the uppercase "GO" alone, so the text
                // may appear inside a statement. Lowercase "go" does not split.
                script = Regex.Split(content, @"^\s*" + batchSeparator + @"\s*$", RegexOptions.Multiline).ToList();

                // These SET statements are removed wherever their exact text appears; a batch that
                // held nothing else becomes empty and is dropped below.
                script = script.Select(i => i.Replace("SET ANSI_NULLS ON", "")).ToList();
                script = script.Select(i => i.Replace("SET QUOTED_IDENTIFIER ON", "")).ToList();
                script = script.Select(i => i.Replace("SET ANSI_PADDING ON", "")).ToList();
                script = script.Select(i => i.Trim()).ToList();

                // Drops empty pieces, such as the text before a leading GO or after a trailing GO.
                script.RemoveAll(i => i == "");
                script.RemoveAll(i => i.StartsWith("/**") && i.EndsWith("**/"));


            }
            catch (Exception ex)
            {
                bkworker.ReportProgress(90, "***Error Deploying Schema:  " + ex.Message + ".  Setup Failed.");
                return false;

            }

            foreach (var batch in script)
            {
                try
                {

                    if (SqlHelper.RunBatch(SetupInfo.ConnStr, batch))
                    {
                        // The log line drops CRLF pairs and shortens the batch with Truncate(70).
                        bkworker.ReportProgress(40, "   Success: " + batch.Replace("\r\n", "").Truncate(70) + ".");
                        continue;
                    }
                    else
                    {
                        bkworker.ReportProgress(90, "   ***An Error ocurred while running: " + batch.Replace("\r\n", "").Truncate(70) + ".  Setup Failed.");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    bkworker.ReportProgress(90, "   ***An Error ocurred while running: " + batch.Replace("\r\n", "").Truncate(70) + " . Error: " + ex.Message + " Setup Failed.");

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The version key of a script "Major.Minor.sql": "3.12.sql" gives 3 * 10000 + 12 = 30012.
        /// Scripts run in this order, and IsOverCurrentDbVersionMsSQL compares it.
        /// </summary>
        private static int ScriptVersion(string file)
        {
            // "3.12" splits to "3" and "12"; parts after the second are ignored. A name with one
            // part makes split[1] throw, and a non-number makes int.Parse throw. Minor must stay
            // below 10000 for correct order: 3.10000 gives 40000, the same key as 4.0.
            var split = Path.GetFileNameWithoutExtension(file).Split('.');
            return int.Parse(split[0]) * 10000 + int.Parse(split[1]);
        }

        private bool IsOverCurrentDbVersionMsSQL(string fileName)
        {
            try
            {
                // The database version is read again for every candidate file; if the read throws,
                // the file counts as not newer.
                int dbVersion = SqlHelper.GetDbVersion(SetupInfo.ConnStr).DatabaseVersionInt;

                // A script is picked only when its version key is above the database's
                // DatabaseVersionInt, so 30012 runs against 30011 but not against 30012.
                return ScriptVersion(fileName) > dbVersion;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Designer cleanup: components is disposed only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires cmdStart.Click and the worker's DoWork, ProgressChanged and
        /// RunWorkerCompleted handlers. WorkerReportsProgress must stay true, or every
        /// ReportProgress call throws InvalidOperationException.
        /// </summary>
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdStart = new System.Windows.Forms.Button();
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.bkworker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(45, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(503, 23);
            this.label2.TabIndex = 38;
            this.label2.Text = "Click Start to begin any needed database deploy operations.  Hit Next when the process completes.";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(27, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(252, 20);
            this.label5.TabIndex = 37;
            this.label5.Text = "Create and Validate Database";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(45, 129);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 36;
            this.label1.Text = "Status Log:";
            // 
            // cmdStart
            // 
            this.cmdStart.Location = new System.Drawing.Point(48, 86);
            this.cmdStart.Name = "cmdStart";
            this.cmdStart.Size = new System.Drawing.Size(90, 29);
            this.cmdStart.TabIndex = 35;
            this.cmdStart.Text = "Start";
            this.cmdStart.UseVisualStyleBackColor = true;
            this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
            // 
            // txtStatus
            // 
            this.txtStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStatus.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.txtStatus.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtStatus.Location = new System.Drawing.Point(48, 145);
            this.txtStatus.Multiline = true;
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtStatus.Size = new System.Drawing.Size(475, 129);
            this.txtStatus.TabIndex = 34;
            // 
            // bkworker
            // 
            this.bkworker.WorkerReportsProgress = true;
            this.bkworker.WorkerSupportsCancellation = true;
            this.bkworker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bkworker_DoWork);
            this.bkworker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bkworker_ProgressChanged);
            this.bkworker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bkworker_RunWorkerCompleted);
            // 
            // ctrl_DeployDb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdStart);
            this.Controls.Add(this.txtStatus);
            this.Name = "ctrl_DeployDb";
            this.Size = new System.Drawing.Size(561, 342);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


    }
}
