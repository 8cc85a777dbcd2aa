/*
 * Deploys the packaged binaries as one wizard step. The Start button first checks for processes
 * running from the base folder, then launches a BackgroundWorker whose DoWork unpacks an embedded
 * zip into the extract folder, checks the destination folders, copies the selected common, client
 * and server folders into the base folder, fixes the admin config and, on update, reapplies
 * service file permissions. DoWork sends text through ReportProgress to the status box and ends
 * with either a result string or an exception, which RunWorkerCompleted turns into _hasCopied. The
 * wizard reads that flag through BtnNextEnabled and BtnNextClicked, so Next is offered only after
 * a run finishes without an error or a failure string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace ZaltaVel.Setup
{
    /// <summary>
    /// Wizard page answering button visibility and state through the Btn properties; Back stays
    /// enabled until Start is clicked, and Next is enabled only by a completed copy.
    /// </summary>
    public class ctrl_DeployFiles : UserControl, ISetupCtrl
    {
        /// <summary>
        /// Back is shown for the whole step; BtnBackEnabled turns false in cmdStart_Click and
        /// nothing in this class sets it true again.
        /// </summary>
        public bool BtnBackVisible { get; private set; } = true;
        public bool BtnBackEnabled { get; private set; } = true;


        public ctrl_DeployFiles()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Guards Init so the Replacements table and the install-type check run at most once per
        /// control instance; later calls return at once.
        /// </summary>
        public bool InitCalled { get; private set; }

        public void Init()
        {
            if (InitCalled)
            {
                return;
            }
            else
            {
                InitCalled = true;
            }

            // Maps XPath queries to values for AppConfigCopy, which sets the value attribute of
            // each matching node; a value containing {folder} gets the config file's folder name
            // substituted.
            Replacements = new Dictionary<string, string>()
            {
                { "//AppAdminConfig/LogFolder", SetupInfo.LogFolder},
                { "//AppAdminConfig/TempFolder", SetupInfo.WorkingFolder}
            };

            AppHelper.SetStatusText("Status: Ready to copy binaries.");

            // With neither install type chosen there are no client or server folders to copy, so
            // Start is disabled and Next stays off because _hasCopied is false.
            if (!SetupInfo.ClientInstall && !SetupInfo.ServerInstall)
            {
                var msg = "No Client or Server install was selected.";
                txtStatus.AppendText(msg);
                AppHelper.SetStatusText(msg);
                cmdStart.Enabled = false;
                _hasCopied = false;
                return;
            }
        }

        public bool CanLoad => true;
        public bool BtnNextVisible => true;
        /// <summary>
        /// Reading this property has a side effect: once the copy has finished, each read calls
        /// OsaSetupControl.WaitForNextClick with this control before returning true.
        /// </summary>
        public bool BtnNextEnabled
        {
            get
            {
                if (_hasCopied)
                {
                    OsaSetupControl.WaitForNextClick(this);
                }
                return _hasCopied;
            }
        }

        /// <summary>
        /// Cancellation is only a request; DoWork notices it at its CancellationPending checks
        /// between stages, so a copy already under way runs on to its next check. The method blocks
        /// the caller until IsBusy is false, pumps pending window messages, refreshes the wizard
        /// buttons and always allows going back.
        /// </summary>
        public bool BtnBackClicked()
        {
            if (bkworker.IsBusy)
            {
                bkworker.CancelAsync();
            }

            System.Threading.SpinWait.SpinUntil(() => !bkworker.IsBusy);

            System.Windows.Forms.Application.DoEvents();
            AppHelper.UpdateButtonState();

            return true;
        }

        /// <summary>
        /// Next is allowed only after a successful run; a failed or canceled run leaves _hasCopied
        /// false.
        /// </summary>
        public bool BtnNextClicked()
        {
            return _hasCopied;
        }

        /// <summary>
        /// Runs on the worker thread. Results starting with "Canceled", "Stopping", "Unzip failed" or
        /// "Check directory failed" are matched by exact text in bkworker_RunWorkerCompleted, so
        /// keep these strings in step. An exception
        /// that escapes here, such as one from GetBinariesFileCount, arrives there as e.Error and
        /// opens the fatal error step.
        /// </summary>
        private void bkworker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Stays 0 through the unzip and becomes 5 after it; it is passed by ref to
            // CheckDestinationBinaries, which only reads it, while later stages report the fixed
            // values 50, 95, 97 and 100.
            var progress = 0;

            // Make sure that base folder exists
            if (!Directory.Exists(SetupInfo.BaseFolder))
            {
                Directory.CreateDirectory(SetupInfo.BaseFolder);
                bkworker.ReportProgress(progress, "Directory Created: " + SetupInfo.BaseFolder);
            }
            // The extract folder is wiped before unpacking because ZipArchive.ExtractToDirectory
            // throws when a file it would write already exists, so leftovers from an earlier run
            // would fail the unzip.
            if (Directory.Exists(SetupInfo.ExtractFolder))
            {
                Directory.Delete(SetupInfo.ExtractFolder, true);
                bkworker.ReportProgress(progress, "Deleting temp folder: " + SetupInfo.ExtractFolder);
            }

            // Cancellation is checked only between stages like this one; each check ends the run
            // with the plain result Canceled.
            if (bkworker.CancellationPending)
            {
                e.Result = "Canceled";
                return;
            }

            try
            {
                UnZip();
            }
            catch (Exception ex)
            {
                e.Result = "Unzip failed: " + ex.ToString();
                return;
            }

            progress = 5;
            bkworker.ReportProgress(progress, "Unzip completed");

            if (bkworker.CancellationPending)
            {
                e.Result = "Canceled";
                return;
            }

            //Get the folder names to copy
            var folderNames = new List<string>(SetupInfo.CommonFolders);
            if (SetupInfo.ClientInstall)
            {
                folderNames.AddRange(SetupInfo.ClientFolders);
            }
            if (SetupInfo.ServerInstall)
            {
                folderNames.AddRange(SetupInfo.ServerFolders);
            }
           
            //Now check if we need to delete stuff
            bkworker.ReportProgress(progress, "Checking Directory " + SetupInfo.BaseFolder);

            bool basefolderHasFiles = false;
            try
            {
                basefolderHasFiles = CheckDestinationBinaries(folderNames, ref progress);
            }
            catch (Exception ex)
            {
                e.Result = "Check directory failed: " + ex.ToString();
                return;
            }

            // Only a fresh install refuses to write over existing files; an update continues over
            // them. Example: with Client\bin\a.dll already present, Install stops here while
            // Update goes on to copy.
            if (basefolderHasFiles && SetupInfo.WizardType == WizardType.Install)
            { 
                e.Result = "Stopping: There are files in the base folder.";
                return;
            }

            if (bkworker.CancellationPending)
            {
                e.Result = "Canceled";
                return;
            }

            // The count appears only in the log message; progress during the copy itself is
            // reported at a fixed 50.
            var totalFileCount = GetBinariesFileCount(folderNames);
            bkworker.ReportProgress(progress, string.Format("We will copy {0:N0} files", totalFileCount));

            if (bkworker.CancellationPending)
            {
                e.Result = "Canceled";
                return;
            }

            //Actually start doing some work
            CopySetupProgram("Setup");
            CopyBinaryFile(folderNames, totalFileCount);

            if (bkworker.CancellationPending)
            {
                e.Result = "Canceled";
                return;
            }

            // Percentages jump from the copy's fixed 50 to 95 here once every folder has been
            // copied.
            bkworker.ReportProgress(95, "Binary copy complete!");

            //Edit the config file
            AdminConfigFix(folderNames);
            bkworker.ReportProgress(97, "Config copy complete!");

            if (bkworker.CancellationPending)
            {
                e.Result = "Canceled";
                return;
            }

            //Add permissions
            UpdateFilePermissions(folderNames);
            if (bkworker.CancellationPending)
            {
                e.Result = "Canceled";
                return;
            }

            bkworker.ReportProgress(100, "Complete!");
        }

        /// <summary>
        /// Runs only for an update. It reads the account the existing Windows service runs as; any
        /// failure there, a missing service or an empty account name means nothing is changed.
        /// Otherwise each installed folder under the base folder is passed to
        /// ctrl_ServiceInstall.EnsureFilePermissions with that account, one folder at a time, and a
        /// failure on one folder does not stop the others.
        /// </summary>
        private void UpdateFilePermissions(List<string> folderNames)
        {
            if (SetupInfo.WizardType != WizardType.Update)
            {
                return;
            }

            string runUsingOldIdentity = null;

            try
            {
                var winService = SetupInfo.WindowsService;
                if (winService != null)
                {
                    var resultProc = SvcHelper.GetServiceRunningAsUser(winService.ServiceName);
                    if (resultProc.Success)
                    {
                        runUsingOldIdentity = resultProc.Result;
                    }
                }
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(runUsingOldIdentity))
            {
                bkworker.ReportProgress(50, "Skipped Updating Permissions for Service Files. It was not needed.");
                return;
            }

            foreach (var folderName in folderNames)
            {
                var destinationPath = Path.Combine(SetupInfo.BaseFolder, folderName);

                try
                {
                    ctrl_ServiceInstall.EnsureFilePermissions(runUsingOldIdentity, destinationPath);
                    bkworker.ReportProgress(50, "Updated Permissions for " + runUsingOldIdentity + " on " + destinationPath);
                }
                catch
                {
                    //If permission update fails, just continue
                }
            }
        }

        /// <summary>
        /// Ensures the base folder and each named folder exist, creating any that are missing, then
        /// scans each folder recursively and returns true at the first file found at any depth;
        /// subdirectories alone do not count, so a tree of empty folders returns false. Example:
        /// Common empty and Client holding sub\x.dll returns true once the scan reaches x.dll,
        /// without looking at later folders. The progress value is only passed through to the log
        /// messages.
        /// </summary>
        private bool CheckDestinationBinaries(List<string> folderNames, ref int progress)
        {
            var dirBase = new DirectoryInfo(SetupInfo.BaseFolder);
            if (!dirBase.Exists)
            {
                dirBase.Create();
                bkworker.ReportProgress(progress, "Base Directory doesn't exist.  Creating directory");
            }
            
            foreach (var folderName in folderNames)
            {
                var dirFolder = new DirectoryInfo(Path.Combine(SetupInfo.BaseFolder, folderName));
                if (dirFolder.Exists)
                {
                    bkworker.ReportProgress(progress, "Folder found: " + dirFolder.Name + ".");
                }
                else
                {
                    dirFolder.Create();
                    bkworker.ReportProgress(progress, "Folder created: " + dirFolder.Name + ".");
                }
                
                foreach (var subItem in dirFolder.EnumerateFileSystemInfos("*", System.IO.SearchOption.AllDirectories))
                {
                    //Make sure the top most folder is empty
                    if (subItem is FileInfo)
                    {
                        return true;
                    }
                    if (subItem is DirectoryInfo)
                    {
                        bkworker.ReportProgress(progress, "Folder found: " + subItem.Name + ".");
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the embedded zip resource out as a file inside the extract folder, then extracts
        /// it into that same folder, so the archive sits beside the unpacked folders.
        /// GetManifestResourceStream returns null when the resource name is not found, which makes
        /// CopyTo throw, and DoWork reports that as an unzip failure.
        /// </summary>
        private void UnZip()
        {
            var archiveFile = Path.Combine(SetupInfo.ExtractFolder, "CftOSABinaries.zip");

            if (!Directory.Exists(SetupInfo.ExtractFolder))
            {
                Directory.CreateDirectory(SetupInfo.ExtractFolder);
            }

            using (var reader = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZenreZo.Setup.Resources.CFT.OSA.zip"))
            {
                using (var file = new FileStream(archiveFile, FileMode.Create, FileAccess.Write))
                {
                    reader.CopyTo(file);
                }
            }

            // The FileStream handed to ZipArchive is owned by it and closed when the archive is
            // disposed.
            using (var archive = new ZipArchive(new FileStream(archiveFile, FileMode.Open)))
            {
                archive.ExtractToDirectory(SetupInfo.ExtractFolder);
            }
        }

        /// <summary>
        /// Counts only the files directly inside each source folder, not those in subfolders, so
        /// the total can be lower than the number actually copied. Example: Common with 3 files and
        /// a lib subfolder of 10 counts 3.
        /// </summary>
        private int GetBinariesFileCount(List<string> folderNames)
        {
            var totalFileCount = 0;
            foreach (var folderName in folderNames)
            {
                var sourcePathToCopy = Path.Combine(SetupInfo.ExtractFolder, folderName);
                if (!Directory.Exists(sourcePathToCopy))
                {
                    throw new Exception("Unable to find folder: " + sourcePathToCopy);
                }

                var filesToCopy = Directory.GetFiles(sourcePathToCopy).ToList();
                var fileCount = filesToCopy.Count;

                totalFileCount += fileCount;
            }

            return totalFileCount;
        }
        
        /// <summary>
        /// Copies the running executable into BaseFolder\folderName, overwriting an existing copy,
        /// and skips it when setup already runs from that exact path. Both paths are lowercased, so
        /// C:\App\Setup\x.exe and c:\app\setup\X.EXE count as the same file.
        /// </summary>
        private void CopySetupProgram(string folderName)
        {
            var exePath = Application.ExecutablePath;

            //Get the destination folder
            var subFolder = Path.Combine(SetupInfo.BaseFolder, folderName);

            //Make sure destination folder exists
            if (!Directory.Exists(subFolder))
            {
                Directory.CreateDirectory(subFolder);
            }

            subFolder = Path.Combine(subFolder, Path.GetFileName(exePath));

            //Don't copy over myself!
            if (exePath.ToLower() == subFolder.ToLower())
            {
                return;
            }

            File.Copy(exePath, subFolder, true);
        }

        /// <summary>
        /// On an update, for each folder that already exists at the destination, asks ConfigFixer
        /// for that folder's admin config template and turns it into the live config path, which is
        /// then left out of the copy so the existing config is not replaced by the packaged one.
        /// Any exception while working this out is swallowed and the folder is copied with no
        /// exclusions.
        /// </summary>
        private void CopyBinaryFile(List<string> folderNames, int totalFileCount)
        {
            totalFileCount++;

            foreach (var folderName in folderNames)
            {
                var sourcePathToCopy = Path.Combine(SetupInfo.ExtractFolder, folderName);
                var destinationPath = Path.Combine(SetupInfo.BaseFolder, folderName);

                List<string> filesToSkip = null;
                if (SetupInfo.WizardType == WizardType.Update)
                {
                    try
                    {
                        if (Directory.Exists(destinationPath))
                        { 
                            string skipPath = null;
                            var result = ConfigFixer.GetAdminConfigTemplatePath(new List<string>() { folderName });
                            if (!string.IsNullOrEmpty(result))
                            {
                                skipPath = ConfigFixer.GetConfigPathFromTemplatePath(result);
                            }

                            if (!string.IsNullOrEmpty(skipPath))
                            {
                                filesToSkip = new List<string>() { skipPath };
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                //Copy the Folder
                CopyFilesRecursively(sourcePathToCopy, destinationPath, filesToSkip);
            }
        }
        
        /// <summary>
        /// Recreates the whole source directory tree under targetPath before copying, so every
        /// File.Copy target folder exists. Paths are mapped by replacing sourcePath with targetPath
        /// inside each full path, and existing files are overwritten. Example: with source X\Client
        /// and target B\Client, X\Client\sub\a.dll goes to B\Client\sub\a.dll.
        /// </summary>
        private void CopyFilesRecursively(string sourcePath, string targetPath, List<string> filesToNotCopy)
        {
            bkworker.ReportProgress(50, "Copying all files in: " + targetPath);

            //Now Create all of the directories
            foreach (var dirPath in Directory.GetDirectories(sourcePath, "*", System.IO.SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
            }

            //Copy all the files & Replaces any files with the same name
            var filesFound = Directory.GetFiles(sourcePath, "*.*", System.IO.SearchOption.AllDirectories);
            foreach (var sourceFile in filesFound)
            {
                var destFile = sourceFile.Replace(sourcePath, targetPath);

                //Check for any files to skip
                if (filesToNotCopy != null)
                { 
                    // The skip list is matched by exact, case-sensitive string against both the
                    // destination and the source path, so it must hold full paths in the same form
                    // these calls produce.
                    if (filesToNotCopy.Contains(destFile) || filesToNotCopy.Contains(sourceFile))
                    {
                        bkworker.ReportProgress(50, "Skipping file to: " + destFile);
                        continue;
                    }
                }

                bkworker.ReportProgress(50, "Copying file to: " + destFile);
                File.Copy(sourceFile, destFile, true);
            }
        }

        /// <summary>
        /// For every .config file directly inside each installed folder, loads the XML, applies
        /// each Replacements entry by setting the value attribute of the first node its XPath
        /// selects, and saves the file; entries whose XPath matches nothing leave that node
        /// untouched.
        /// </summary>
        private void AppConfigCopy(List<string> folderNames)
        {
            foreach (var folderName in folderNames)
            {
                var files = Directory.GetFiles(Path.Combine(SetupInfo.BaseFolder, folderName), "*.config");
                foreach (var file in files)
                {
                    var xml = new XmlDocument();
                    xml.Load(file);

                    //loop all of the settings
                    foreach (var setting in Replacements)
                    {
                        var xmlPath = setting.Key;
                        var newValue = setting.Value;

                        //check if we need to update the xmlPath
                        if (newValue.Contains("{folder}"))
                        {
                            //Get the current folder name
                            var info = new DirectoryInfo(Path.GetDirectoryName(file));
                            // Strips the parent path and any separators from the full path to
                            // leave just the folder's own name; for C:\Base\Server this yields
                            // Server.
                            var currentFolderName = info.FullName.Replace(info.Parent.FullName, "").Replace(@"\", "").Replace("/", "");
                            newValue = newValue.Replace("{folder}", currentFolderName);  
                        }
                        
                        var xmlNode = xml.SelectSingleNode(xmlPath);
                        if (xmlNode != null)
                        {
                            xmlNode.Attributes.GetNamedItem("value").Value = newValue;
                        }
                    }

                    xml.Save(file);
                }
            }
        }

        /// <summary>
        /// Locates the admin config template among the installed folders, and with none found no
        /// config is written. The ConfigFixer built here is also stored in the static
        /// ConfigFixer.Instance. An update whose live config already exists runs the upgrade path;
        /// a new install, or an update with no existing config, runs the install path.
        /// </summary>
        private void AdminConfigFix(List<string> folderNames)
        {
            //Check if the config exists
            var sourcePath = ConfigFixer.GetAdminConfigTemplatePath(folderNames);
            if (string.IsNullOrEmpty(sourcePath))
            {
                return;
            }

            var destPath = ConfigFixer.GetConfigPathFromTemplatePath(sourcePath);
            var configFixer = new ConfigFixer(sourcePath, destPath);
            ConfigFixer.Instance = configFixer;

            if (SetupInfo.WizardType == WizardType.Update && File.Exists(destPath))
            {
                configFixer.RunUpgrade();
            }
            else
            {
                configFixer.RunInstall();
            }
        }

        /// <summary>
        /// Runs on the thread that started the worker, here the UI thread, so it can update
        /// txtStatus; only string states are shown and the percentage is ignored.
        /// </summary>
        private void bkworker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (e.UserState != null && e.UserState is string)
            {
                txtStatus.AppendText((string)e.UserState + Environment.NewLine);
                AppHelper.SetStatusText(e.UserState.ToString());
            }
        }

        /// <summary>
        /// A full success leaves e.Result null because DoWork never sets it on that path, so
        /// _hasCopied stays true and Start stays disabled. An exception sets _hasCopied false and
        /// hands the error and the log text to AppHelper.SetErrorControl.
        /// </summary>
        private void bkworker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            _hasCopied = e.Error == null;

            if (e.Error != null)
            {
                txtStatus.AppendText(e.Error.ToString());
                AppHelper.SetStatusText(e.Error.ToString());
                AppHelper.SetErrorControl(e.Error, txtStatus.Text);
            }
            else
            {
                if (e.Result != null && e.Result is string)
                {
                    var strResult = (string)e.Result;
                    txtStatus.AppendText(strResult + Environment.NewLine);
                    AppHelper.SetStatusText(e.Result.ToString());

                    // After a cancel, a refusal or a failure, Start is enabled again so the user can
                    // retry once the cause is cleared.
                    if (strResult == "Canceled" || strResult.StartsWith("Stopping") || strResult.StartsWith("Unzip failed") || strResult.StartsWith("Check directory failed"))
                    {
                        _hasCopied = false;
                        cmdStart.Enabled = true;
                    }
                }
            }
            
            AppHelper.UpdateButtonState();
        }

        private void cmdStart_Click(object sender, EventArgs e)
        {
            try
            {
                // Refuses to start while any process launched from the base folder is running,
                // since its files may be locked against overwriting; the message lists each
                // executable path.
                var processesRunning = SvcHelper.GetRunningProcessesContainingStartDirectory(SetupInfo.BaseFolder);
                if (processesRunning.Success && processesRunning.Result.Count > 0)
                {
                    var close = "Please close the following processes before trying again: ";

                    foreach(var proc in processesRunning.Result)
                    {
                        close += "\r\n " + proc.MainModule.FileName;
                    }

                    MessageBox.Show(close);

                    return;
                }
            }
            catch
            {
                //If we can not confirm, we will go ahead and say it is safe in this instance
            }

            // A second click while the worker runs does not start another run, but Back is still
            // disabled below.
            if (!bkworker.IsBusy)
            {
                txtStatus.Text = string.Empty;
                bkworker.RunWorkerAsync();
                cmdStart.Enabled = false;

                AppHelper.SetStatusText("Status: Running...");
            }

            BtnBackEnabled = false;
            AppHelper.UpdateButtonState();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the heading, instructions, Start button and read-only status log, and wires the
        /// worker with progress reporting and cancellation enabled, which the ReportProgress and
        /// CancelAsync calls in this class require.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.bkworker = new System.ComponentModel.BackgroundWorker();
            this.cmdStart = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtStatus
            // 
            this.txtStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStatus.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.txtStatus.Cursor = System.Windows.Forms.Cursors.Default;
            this.txtStatus.Location = new System.Drawing.Point(45, 146);
            this.txtStatus.Multiline = true;
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtStatus.Size = new System.Drawing.Size(445, 137);
            this.txtStatus.TabIndex = 0;
            // 
            // bkworker
            // 
            this.bkworker.WorkerReportsProgress = true;
            this.bkworker.WorkerSupportsCancellation = true;
            this.bkworker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bkworker_DoWork);
            this.bkworker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bkworker_ProgressChanged);
            this.bkworker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bkworker_RunWorkerCompleted);
            // 
            // cmdStart
            // 
            this.cmdStart.Location = new System.Drawing.Point(45, 87);
            this.cmdStart.Name = "cmdStart";
            this.cmdStart.Size = new System.Drawing.Size(90, 29);
            this.cmdStart.TabIndex = 8;
            this.cmdStart.Text = "Start";
            this.cmdStart.UseVisualStyleBackColor = true;
            this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(42, 130);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Status Log:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(24, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(203, 20);
            this.label5.TabIndex = 32;
            this.label5.Text = "Extract Executable Files";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(42, 59);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(503, 23);
            this.label2.TabIndex = 33;
            this.label2.Text = "Click Start to extract the executable files.  Hit Next when the process is complete.";
            // 
            // ctrl_DeployFiles
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdStart);
            this.Controls.Add(this.txtStatus);
            this.Name = "ctrl_DeployFiles";
            this.Size = new System.Drawing.Size(534, 338);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox txtStatus;
        private System.ComponentModel.BackgroundWorker bkworker;
        private System.Windows.Forms.Button cmdStart;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// XPath-to-value pairs filled by Init; empty until Init runs.
        /// </summary>
        private Dictionary<string, string> Replacements = new Dictionary<string, string>();
        /// <summary>
        /// Set in RunWorkerCompleted and cleared in Init when no install type is chosen; it alone
        /// decides whether Next is enabled.
        /// </summary>
        private bool _hasCopied =false;
    }
}
