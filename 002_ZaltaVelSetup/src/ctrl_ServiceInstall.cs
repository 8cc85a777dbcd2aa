/*
 * Wizard page that takes a service account name and password plus an optional name suffix, checks
 * the credentials, gives the account Modify rights on the service folder, and registers a Windows
 * service that runs the app executable. The cmdStart button works in two modes chosen by its
 * caption: "Install" runs Start, and "Verify" runs Verify. A successful Start switches the caption
 * to Verify and stores the full service name in SetupInfo. The wizard's Next button stays disabled
 * until the service named in SetupInfo is installed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	public partial class ctrl_ServiceInstall : UserControl, ISetupCtrl
	{
		#region Properties, Fields

		private bool _deployDone;

		private string CurrentPassword
		{
			// Trimmed so stray spaces don't fail validation; a null Text gives null, which Start
			// treats the same as empty.
			get { return txtPass.Text?.Trim(); }
		}

		private string CurrentUsername
		{
			get { return txtUser.Text?.Trim(); }
		}

		public bool InitCalled { get; private set; }

		//Wizard Implementation for the control parent
		public bool CanLoad
		{
			//This control can only be used when doing a Server Install or the same PC install
			get { return SetupInfo.ServerInstall; }
		}

		public bool BtnNextVisible
		{ get { return true; } }

		public bool BtnNextEnabled
		{ 
            get 
			{
				// Uses the name stored in SetupInfo, which Start updates only after a successful
				// install, not the name currently being typed.
				CftServiceStatus status = SvcHelper.GetStatus(SvcHelper.FindService(SetupInfo.WindowsServiceName));

				//Not Installed will cause this to disabled.
				//The user must install the service to continue.
				if (status == CftServiceStatus.NonInstalled)
				{
					return false;
				}
				else
				{
					// This getter has a side effect: each read made while the service exists calls
					// WaitForNextClick.
					OsaSetupControl.WaitForNextClick(this);
					return true;
				}
			} 
		}
		public bool BtnBackVisible
		{ get { return false; } }		
		public bool BtnBackEnabled
		{ get { return false; } } 

		
		#endregion

		#region Constructor

		public ctrl_ServiceInstall()
		{
			InitializeComponent();
		}		

		#endregion

		public void Init()
		{
			AppHelper.SetStatusText("Status: Install service.");

			// The status text is refreshed on every visit, but the service check runs only on the
			// first call for this instance.
			if (this.InitCalled) { return; }

			InitCalled = true;		
			
			//Check to see if we are updating the service
			CftServiceStatus status = SvcHelper.GetStatus(SetupInfo.WindowsService);
			if (status != CftServiceStatus.NonInstalled)
			{
				AppHelper.SetStatusText("Status: It appears that the service is already installed.  Click Next to continue.");

				OsaSetupControl.WaitForNextClick(this);
				// Changing the caption makes cmdStart_Click run Verify instead of Start.
				cmdStart.Text = "Verify";
			}

			AppHelper.UpdateButtonState();
		}

		//Wizard Implementation
		public bool BtnNextClicked()
		{
			return true;
		}

		//Wizard Implementation
		public bool BtnBackClicked()
		{
			 return true;
		}		

		private void cmdStart_Click(object sender, EventArgs e)
		{
		    // Dispatch depends on the exact caption strings; any other caption does nothing, so
		    // caption changes elsewhere must keep "Verify" and "Install".
		    if (cmdStart.Text == "Verify")
		    {
		        Verify();
			    return;
		    }

		    if (cmdStart.Text == "Install")
		    {
		        Start();
			    return;
		    }
		}

		private void Start()
		{
			if (string.IsNullOrEmpty(this.CurrentUsername))
			{
				AppHelper.SetStatusText("Status: The username is not optional.");
				lblUserCredStatus.Text = "The username is missing.";
				return;
			}

			if (string.IsNullOrEmpty(this.CurrentPassword))
			{
				AppHelper.SetStatusText("Status: The password is not optional.");
				lblUserCredStatus.Text = "The password is missing.";
				return;
			}

			// Checked again here because the username box can be edited after the password box's
			// Leave check has run.
			if (!SvcHelper.CheckUserCreds(this.CurrentUsername, this.CurrentPassword))
			{
				AppHelper.SetStatusText("Status: The credentials are not valid.");
				lblUserCredStatus.Text = "Login is invalid.";
				return;
			}

			lblUserCredStatus.Text = "";
			AppHelper.SetStatusText("Status: The credentials are valid.");

			//Check to see if the service already exists
		    try
		    {
		        // Checks the full name built from the suffix, e.g. suffix "Site2" gives "PrireNia
		        // Secure Cloud Fax OSA App - Site2". Any lookup exception stops the install and
		        // shows its message.
		        CftServiceStatus status = SvcHelper.GetStatus(SvcHelper.FindService(GetFullServiceName()));
		        if (status != CftServiceStatus.NonInstalled)
		        {
		            AppHelper.SetStatusText("Status: The service already exists and is installed.  Please select another service name.");
			        return;
		        }
		    }
		    catch (Exception ex)
		    {
                AppHelper.SetStatusText("Error: " + ex.Message);
			    return;
		    }

		    try
		    {
				this.ParentForm.Cursor = Cursors.WaitCursor;

				//Build the path to the application EXE
				string path = SetupInfo.BaseFolder;
				// Uses the first ServerFolders entry containing "Service". If none matches,
				// Path.Combine gets null and throws, and the outer catch reports it.
				path = System.IO.Path.Combine(path, SetupInfo.ServerFolders.FirstOrDefault(i => i.Contains("Service")));

				// set the permissions before we install the service
		        try
		        {
			        // Permission errors are ignored, so the install goes ahead even if the ACL
			        // update fails.
			        EnsureFilePermissions(this.CurrentUsername, path);
		        }
		        catch (Exception)
		        {
			        // DO NOTHING //
		        }

				// Permissions went to the folder above; only the service registration uses the
				// executable path.
				path = System.IO.Path.Combine(path, "ZaltaVel.OSA.App.exe");

				//Add the service
				CftResult<bool> result = SvcHelper.ServiceCreate(GetFullServiceName(), path, GetFullServiceName(), this.CurrentUsername, this.CurrentPassword);
				
				//Check the results
				if (result.Success)
					AppHelper.SetStatusText("Status: The service installed correctly!");
				else
				{
					AppHelper.SetStatusText("Status: The service did not install correctly. \r\nError: " + result.Exception.Message);
					// The caption stays "Install" so the user can correct the input and retry.
					cmdStart.Text = "Install";
					return;
				}

		    }
		    catch (Exception ex)
		    {
		        AppHelper.SetStatusText("Error: " + ex.Message);
			    return;
		    }
		    finally
		    {
				// Runs on every exit from the try block, including the early returns, so the wait
				// cursor is always cleared.
				this.ParentForm.Cursor = Cursors.Default;
		    }

		    // Reached only after a successful create. From here on, BtnNextEnabled looks up this
		    // new name.
		    cmdStart.Text = "Verify";			

			//Update the setup info
			SetupInfo.WindowsServiceName = GetFullServiceName();
		}

		/// <summary>
		/// Grants Modify to the folder, which inherits to its contents. It then grants Modify to
		/// each top-level *.xml file, since GetFiles here does not recurse, and to the Temp
		/// subfolder if it exists. Exceptions go to the caller.
		/// </summary>
		public static void EnsureFilePermissions(string username, string folderPath)
		{
			AddReadWriteToFolder(username, folderPath);

			string[] filePaths = Directory.GetFiles(folderPath, "*.xml");
			foreach (var filePath in filePaths)
			{
				AddReadWriteToFile(username, filePath);
			}

			var tempFolderPath = Path.Combine(folderPath, "Temp");
			if (Directory.Exists(tempFolderPath))
			{
				AddReadWriteToFolder(username, tempFolderPath);
			}
		}

		private static void AddReadWriteToFile(string username, string filePath)
		{
			// Modify covers read, write and delete on the file.
			FileSystemAccessRule rule = new FileSystemAccessRule(username, FileSystemRights.Modify,
													  InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
													  PropagationFlags.NoPropagateInherit, AccessControlType.Allow);

			FileSecurity fileSecurity = File.GetAccessControl(filePath);
			fileSecurity.AddAccessRule(rule);
			File.SetAccessControl(filePath, fileSecurity);
		}

		private static void AddReadWriteToFolder(string username, string folderPath)
		{
			// ContainerInherit | ObjectInherit with PropagationFlags.None applies the rule to the
			// folder and to every subfolder and file below it.
			DirectorySecurity directorySecurity = Directory.GetAccessControl(folderPath);
			FileSystemAccessRule rule = new FileSystemAccessRule(username, FileSystemRights.Modify,
				InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
				PropagationFlags.None, AccessControlType.Allow);

			// AddAccessRule merges with the existing entries. Nothing changes on disk until
			// SetAccessControl writes the ACL back.
			directorySecurity.AddAccessRule(rule);
			Directory.SetAccessControl(folderPath, directorySecurity);
		}
		
		private void Verify()
		{
			try
			{
				// Checks the name currently typed. The using block disposes the controller once
				// the status has been read.
				using (ServiceController svc = SvcHelper.FindService(GetFullServiceName()))
				{
					//Check to see if the service exists and is installed
					CftServiceStatus status = SvcHelper.GetStatus(svc);
					if (status != CftServiceStatus.NonInstalled)
					{
						AppHelper.SetStatusText("Status: The service exists and is installed.  Click Next to continue.");
						OsaSetupControl.WaitForNextClick(this);
					}
					if (status == CftServiceStatus.NonInstalled)
					{
						AppHelper.SetStatusText("Status: The service is not installed.");
					}
				}

				// Makes the wizard read BtnNextEnabled again, which checks the name in SetupInfo.
				AppHelper.UpdateButtonState();

			}
			catch (Exception ex)
			{
				AppHelper.SetStatusText("Error: " + ex.Message);
			}
		}				

		private void txtServiceName_TextChanged(object sender, EventArgs e)
		{
			// Keeps the preview label in step with GetFullServiceName as the user types.
			lblFullServiceName.Text = "Service Full Name: " + this.GetFullServiceName();
		}

		private string GetFullServiceName()
		{
			// An empty or all-space suffix leaves just this base name.
			string fullname = "PrireNia Secure Cloud Fax OSA App";
			string name = txtServiceName.Text.Trim();

			if (!string.IsNullOrEmpty(name))
			{
				fullname += " - " + name;
			}
            
			return fullname;
		}
		
		private void txtPass_Leave(object sender, EventArgs e)
		{
			//The local PC will not return properly, so make the substitution automatically
			if (txtUser.Text.StartsWith(".\\"))
			{
				// Replaces ".\" with the machine name, e.g. ".\svc" on machine PC01 becomes
				// "PC01\svc". Replace affects every occurrence, not only the prefix.
				txtUser.Text = txtUser.Text.Replace(".\\", Environment.MachineName + "\\");
			}
			if (txtUser.Text.ToLower().StartsWith("localhost\\"))
			{
				// The match ignores case, but the whole username ends up lowercased as a result.
				txtUser.Text = txtUser.Text.ToLower().Replace("localhost\\", Environment.MachineName + "\\");
			}

			//Verify password given
			if (!SvcHelper.CheckUserCreds(txtUser.Text.Trim(), txtPass.Text.Trim()))
			{
				AppHelper.SetStatusText("Status: The credentials are not valid.");
				lblUserCredStatus.Text = "Login is invalid.";
			}
			else
			{
				lblUserCredStatus.Text = "";
				AppHelper.SetStatusText("Status: The credentials are valid.");
			}

		}

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes only designer-created components, and only when disposing is true rather
			// than during finalization.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer Variables

		private Label label2;
		private Label label5;
		private Button cmdStart;		
		private TextBox txtServiceName;
		private Label label1;
		private Label lblFullServiceName;
		private Label label4;
		private TextBox txtUser;
		private Label label3;
		private TextBox txtPass;
		private Label lblUserCredStatus;
		#endregion
		
		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrl_ServiceInstall));
			label2 = new Label();
			label5 = new Label();
			cmdStart = new Button();
			txtServiceName = new TextBox();
			label1 = new Label();
			lblFullServiceName = new Label();
			label4 = new Label();
			txtUser = new TextBox();
			label3 = new Label();
			txtPass = new TextBox();
			lblUserCredStatus = new Label();
			SuspendLayout();
			// 
			// label2
			// 
			label2.Location = new Point(28, 43);
			label2.Name = "label2";
			label2.Size = new Size(569, 58);
			label2.TabIndex = 1;
			label2.Text = resources.GetString("label2.Text");
			// 
			// label5
			// 
			label5.AutoSize = true;
			label5.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
			label5.Location = new Point(27, 20);
			label5.Name = "label5";
			label5.Size = new Size(122, 20);
			label5.TabIndex = 0;
			label5.Text = "Service Install";
			// 
			// cmdStart
			// 
			cmdStart.Location = new Point(485, 233);
			cmdStart.Name = "cmdStart";
			cmdStart.Size = new Size(90, 29);
			cmdStart.TabIndex = 10;
			cmdStart.Text = "Install";
			cmdStart.UseVisualStyleBackColor = true;
			cmdStart.Click += cmdStart_Click;
			// 
			// txtServiceName
			// 
			txtServiceName.Location = new Point(31, 233);
			txtServiceName.Name = "txtServiceName";
			txtServiceName.Size = new Size(221, 20);
			txtServiceName.TabIndex = 8;
			txtServiceName.TextChanged += txtServiceName_TextChanged;
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new Point(28, 217);
			label1.Name = "label1";
			label1.Size = new Size(123, 13);
			label1.TabIndex = 7;
			label1.Text = "Service Name (optional):";
			// 
			// lblFullServiceName
			// 
			lblFullServiceName.AutoSize = true;
			lblFullServiceName.Location = new Point(28, 256);
			lblFullServiceName.Name = "lblFullServiceName";
			lblFullServiceName.Size = new Size(281, 13);
			lblFullServiceName.TabIndex = 9;
			lblFullServiceName.Text = "Service Full Name:   PrireNia Secure Cloud Fax OSA App";
			// 
			// label4
			// 
			label4.AutoSize = true;
			label4.Location = new Point(28, 106);
			label4.Name = "label4";
			label4.Size = new Size(147, 13);
			label4.TabIndex = 2;
			label4.Text = "Username (ex: Domain\\User):";
			// 
			// txtUser
			// 
			txtUser.Location = new Point(31, 122);
			txtUser.Name = "txtUser";
			txtUser.Size = new Size(221, 20);
			txtUser.TabIndex = 3;
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new Point(28, 149);
			label3.Name = "label3";
			label3.Size = new Size(56, 13);
			label3.TabIndex = 4;
			label3.Text = "Password:";
			// 
			// txtPass
			// 
			txtPass.Location = new Point(31, 165);
			txtPass.Name = "txtPass";
			txtPass.PasswordChar = '*';
			txtPass.Size = new Size(221, 20);
			txtPass.TabIndex = 5;
			txtPass.Leave += txtPass_Leave;
			// 
			// lblUserCredStatus
			// 
			lblUserCredStatus.AutoSize = true;
			lblUserCredStatus.Location = new Point(258, 168);
			lblUserCredStatus.Name = "lblUserCredStatus";
			lblUserCredStatus.Size = new Size(79, 13);
			lblUserCredStatus.TabIndex = 6;
			lblUserCredStatus.Text = "Login is invalid.";
			// 
			// ctrl_ServiceInstall
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(label1);
			Controls.Add(lblUserCredStatus);
			Controls.Add(txtServiceName);
			Controls.Add(lblFullServiceName);
			Controls.Add(txtUser);
			Controls.Add(label3);
			Controls.Add(label4);
			Controls.Add(txtPass);
			Controls.Add(label2);
			Controls.Add(label5);
			Controls.Add(cmdStart);
			Name = "ctrl_ServiceInstall";
			Size = new Size(627, 302);
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		#endregion
	}
}
