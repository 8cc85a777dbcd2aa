/*
 * Wizard page that collects the base, log and working folders and the node name. Init fills the
 * node name once. The Browse buttons write their folder into SetupInfo straight away, and choosing
 * a base folder also proposes Log and Temp folders under it. The BtnNextEnabled getter validates
 * the page and also has side effects. BtnNextClicked runs that check again, creates any missing
 * log or working folder and copies the page into SetupInfo. Text edits and focus leaves refresh
 * the wizard buttons, except for one Leave that is skipped after a successful check.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	public class ctrl_SelectInstallFolder : UserControl, ISetupCtrl
	{
		#region Fields...

		/// <summary>
		/// Armed by BtnNextEnabled when the page is valid, then cleared by the next Any_Leave,
		/// which skips its button refresh for that one event.
		/// </summary>
		bool _ignoreLeaveEvents = false;
		/// <summary>
		/// Set on the first Init so that later visits keep whatever node name the user has typed.
		/// </summary>
		bool _initCalled = false;

		System.ComponentModel.IContainer components = null;
		Label label2;
		Label label1;
		TextBox txtBaseFolder;
		Label label3;
		Button cmdBase;
		Button cmdLog;
		Label label4;
		TextBox txtLogFolder;
		Label label5;
		TextBox txtNodeName;
		FolderBrowserDialog fldr;
		Button cmdWorking;
		Label label6;
		TextBox txtWorkingFolder;

		#endregion

		#region Constructor...
		
		public ctrl_SelectInstallFolder()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The folder boxes have no text from the designer, so they stay empty until the user types
		/// or browses; the SetupInfo folder defaults are not copied in.
		/// </summary>
		public void Init ()
		{
			AppHelper.SetStatusText ("Select Installation Folders.");
			if (_initCalled)
				return;

			_initCalled = true;

			txtNodeName.Text = SetupInfo.NodeName;
		}

		#endregion

		#region Properties...
		
		public bool InitCalled
		{
			get { return _initCalled; }
		}

		/// <summary>
		/// Determines if this user control *can* be loaded based on install options.
		/// </summary>
		public bool CanLoad
		{
			get
			{
				return true;
			}
		}

		public bool BtnNextVisible
		{
			get { return true; }
		}

		/// <summary>
		/// This getter has side effects: it sets status text, arms _ignoreLeaveEvents and calls
		/// OsaSetupControl.WaitForNextClick. Rules: the base folder must exist and hold no files or
		/// subfolders but the chosen log and working folders, and the node name and both folder
		/// boxes must be non-empty. Whether the log and working folders exist is not checked here.
		/// </summary>
		public bool BtnNextEnabled
		{
			get
			{
				bool enabled = true;

				// Directory.Exists returns false for empty text, so an empty base box disables
				// Next without a status message.
				if(!Directory.Exists (txtBaseFolder.Text))
					enabled = false;
				else if(Directory.GetFileSystemEntries (txtBaseFolder.Text).Except (new[] { txtLogFolder.Text, txtWorkingFolder.Text }).Any ()) //Ensure We have an empty folder!!
				{
					AppHelper.SetStatusText ("Status: Please select an empty folder.");
					// Returns at once, so this status message stays and the remaining checks and
					// the flag arming are skipped.
					return false;
				}

				// An empty node name, log box or working box disables Next, but no status text is
				// set for it.
				if(string.IsNullOrEmpty (txtNodeName.Text) || string.IsNullOrEmpty (txtLogFolder.Text) || string.IsNullOrEmpty (txtWorkingFolder.Text))
					enabled = false;

				if(enabled)
				{
					// Armed only on success, so the Leave caused by clicking Next does not trigger
					// an extra button refresh.
					_ignoreLeaveEvents = true;

					OsaSetupControl.WaitForNextClick (this);
				}

				return enabled;
			}
		}

		public bool BtnBackVisible
		{
			get { return true; }
		}

		public bool BtnBackEnabled
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Ok/Back...
		
		public bool BtnNextClicked ()
		{
			// Calling the getter again repeats its side effects, including arming the flag and
			// calling WaitForNextClick again.
			if(BtnNextEnabled)
			{
				// BaseFolder is stored before the folders are created, so if CreateDirectory
				// throws, SetupInfo already holds the new base folder and the exception leaves
				// this method.
				SetupInfo.BaseFolder = txtBaseFolder.Text;

				// CreateDirectory also creates missing parent folders and throws on invalid text.
				// With the proposed Log and Temp inside the base folder, the base folder holds
				// them afterwards, which coming back to this page still accepts.
				if(!Directory.Exists (txtLogFolder.Text))
					Directory.CreateDirectory (txtLogFolder.Text);
				SetupInfo.LogFolder = txtLogFolder.Text;

				if(!Directory.Exists (txtWorkingFolder.Text))
					Directory.CreateDirectory (txtWorkingFolder.Text);
				SetupInfo.WorkingFolder = txtWorkingFolder.Text;

				// The node name reaches SetupInfo only here, unlike the folders, which the Browse
				// buttons also store.
				SetupInfo.NodeName = txtNodeName.Text;
				return true;
			}

			// Reached when the getter fails. Any more specific message the getter set, such as the
			// empty-folder notice, is replaced by this one.
			AppHelper.SetStatusText ("Status:  There is an error.  Please check that your selected folders exist.");
			return false;
		}

		public bool BtnBackClicked ()
		{
			return true;
		}

		#endregion

		/// <summary>
		/// Starts the dialog at the current base folder only if that folder exists. Otherwise the
		/// dialog keeps its last path, which is c:\ at first.
		/// </summary>
		void cmdBase_Click (object sender, EventArgs e)
		{
			if(Directory.Exists (txtBaseFolder.Text))
			{
				fldr.SelectedPath = txtBaseFolder.Text;
			}
			if(fldr.ShowDialog () == System.Windows.Forms.DialogResult.OK)
			{
				// Choosing D:\Osa fills the boxes with D:\Osa\Log and D:\Osa\Temp and replaces any
				// custom paths. Here only BaseFolder is written to SetupInfo; the proposed log and
				// working paths reach it when Next succeeds.
				txtBaseFolder.Text = fldr.SelectedPath;
				SetupInfo.BaseFolder = txtBaseFolder.Text;
				txtLogFolder.Text = Path.Combine( txtBaseFolder.Text, "Log");
				txtWorkingFolder.Text = Path.Combine(txtBaseFolder.Text,"Temp");
			}
			
			// Runs even when the dialog is cancelled. Setting the box text above has already
			// raised TextChanged and refreshed the buttons once.
			AppHelper.UpdateButtonState ();
		}

		/// <summary>
		/// The chosen log folder does not have to lie inside the base folder. If it lies outside,
		/// the base folder's emptiness check no longer excuses a subfolder of that name.
		/// </summary>
		void cmdLog_Click (object sender, EventArgs e)
		{
			if(Directory.Exists (txtLogFolder.Text))
			{
				fldr.SelectedPath = txtLogFolder.Text;
			}
			if(fldr.ShowDialog () == System.Windows.Forms.DialogResult.OK)
			{
				txtLogFolder.Text = fldr.SelectedPath;
				SetupInfo.LogFolder = txtLogFolder.Text;
			}
			
			AppHelper.UpdateButtonState ();
		}

		/// <summary>
		/// Works like the log browser but stores the choice in SetupInfo.WorkingFolder.
		/// </summary>
		void cmdWorking_Click(object sender, EventArgs e)
		{
			if(Directory.Exists (txtWorkingFolder.Text))
			{
				fldr.SelectedPath = txtWorkingFolder.Text;
			}
			if(fldr.ShowDialog () == System.Windows.Forms.DialogResult.OK)
			{
				txtWorkingFolder.Text = fldr.SelectedPath;
				SetupInfo.WorkingFolder = txtWorkingFolder.Text;
			}
			
			AppHelper.UpdateButtonState ();
		}

		/// <summary>
		/// Shared by all three text boxes, so every keystroke runs the BtnNextEnabled check with
		/// its side effects.
		/// </summary>
		void Any_TextChanged (object sender, EventArgs e)
		{
			AppHelper.UpdateButtonState ();
		}

		/// <summary>
		/// Also wired to the page's own Leave event, so leaving the page can use up the armed flag
		/// as well.
		/// </summary>
		void Any_Leave (object sender, EventArgs e)
		{
			//This is a hack...  If we click the NEXT button then this event happens.  Previously setup data was never set if
			//Leave event happened before the click happened.
			//so we skip focus changed data if we've already set the install folder...

			if (_ignoreLeaveEvents)
			{
				_ignoreLeaveEvents = false;
				return;
			}
		
			AppHelper.UpdateButtonState ();
		}

		#region Component Designer generated code...

		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Sets up layout and event wiring only. No text box gets initial text, and the folder
		/// dialog gets its starting root and path.
		/// </summary>
		void InitializeComponent ()
		{
			this.label2 = new Label ();
			this.label1 = new Label ();
			this.txtBaseFolder = new TextBox ();
			this.label3 = new Label ();
			this.cmdBase = new Button ();
			this.cmdLog = new Button ();
			this.label4 = new Label ();
			this.txtLogFolder = new TextBox ();
			this.label5 = new Label ();
			this.txtNodeName = new TextBox ();
			this.fldr = new FolderBrowserDialog ();
			this.cmdWorking = new Button ();
			this.label6 = new Label ();
			this.txtWorkingFolder = new TextBox ();
			this.SuspendLayout ();
			// 
			// label2
			// 
			this.label2.Location = new Point (23, 62);
			this.label2.Name = "label2";
			this.label2.Size = new Size (503, 28);
			this.label2.TabIndex = 9;
			this.label2.Text = "Please select an empty folder(s) for deployment of the PrireNia OSA components. ";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new Font ("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new Point (22, 22);
			this.label1.Name = "label1";
			this.label1.Size = new Size (132, 20);
			this.label1.TabIndex = 8;
			this.label1.Text = "Install Location";
			// 
			// txtBaseFolder
			// 
			this.txtBaseFolder.Location = new Point (40, 117);
			this.txtBaseFolder.Name = "txtBaseFolder";
			this.txtBaseFolder.Size = new Size (455, 20);
			this.txtBaseFolder.TabIndex = 10;
			this.txtBaseFolder.TextChanged += new EventHandler (this.Any_TextChanged);
			this.txtBaseFolder.Leave += new EventHandler (this.Any_Leave);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point (37, 101);
			this.label3.Name = "label3";
			this.label3.Size = new Size (274, 13);
			this.label3.TabIndex = 11;
			this.label3.Text = "Base Folder:  The OSA Application will be installed here. ";
			// 
			// cmdBase
			// 
			this.cmdBase.Location = new Point (508, 107);
			this.cmdBase.Name = "cmdBase";
			this.cmdBase.Size = new Size (32, 30);
			this.cmdBase.TabIndex = 13;
			this.cmdBase.Text = "...";
			this.cmdBase.UseVisualStyleBackColor = true;
			this.cmdBase.Click += new EventHandler (this.cmdBase_Click);
			// 
			// cmdLog
			// 
			this.cmdLog.Location = new Point (508, 152);
			this.cmdLog.Name = "cmdLog";
			this.cmdLog.Size = new Size (32, 30);
			this.cmdLog.TabIndex = 16;
			this.cmdLog.Text = "...";
			this.cmdLog.UseVisualStyleBackColor = true;
			this.cmdLog.Click += new EventHandler (this.cmdLog_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new Point (37, 146);
			this.label4.Name = "label4";
			this.label4.Size = new Size (275, 13);
			this.label4.TabIndex = 15;
			this.label4.Text = "Log Folder:  The OSA Application log will be written here.";
			// 
			// txtLogFolder
			// 
			this.txtLogFolder.Location = new Point (40, 162);
			this.txtLogFolder.Name = "txtLogFolder";
			this.txtLogFolder.Size = new Size (455, 20);
			this.txtLogFolder.TabIndex = 14;
			this.txtLogFolder.TextChanged += new EventHandler (this.Any_TextChanged);
			this.txtLogFolder.Leave += new EventHandler (this.Any_Leave);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new Point (37, 237);
			this.label5.Name = "label5";
			this.label5.Size = new Size (292, 13);
			this.label5.TabIndex = 18;
			this.label5.Text = "Node Name: In a multi-node installation, this is for log entries.";
			// 
			// txtNodeName
			// 
			this.txtNodeName.Location = new Point (40, 253);
			this.txtNodeName.Name = "txtNodeName";
			this.txtNodeName.Size = new Size (311, 20);
			this.txtNodeName.TabIndex = 17;
			this.txtNodeName.TextChanged += new EventHandler (this.Any_TextChanged);
			this.txtNodeName.Leave += new EventHandler (this.Any_Leave);
			// 
			// fldr
			// 
			this.fldr.RootFolder = Environment.SpecialFolder.MyComputer;
			this.fldr.SelectedPath = "c:\\";
			// 
			// cmdWorking
			// 
			this.cmdWorking.Location = new Point (508, 197);
			this.cmdWorking.Name = "cmdWorking";
			this.cmdWorking.Size = new Size (32, 30);
			this.cmdWorking.TabIndex = 21;
			this.cmdWorking.Text = "...";
			this.cmdWorking.UseVisualStyleBackColor = true;
			this.cmdWorking.Click += new EventHandler (this.cmdWorking_Click);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new Point (37, 191);
			this.label6.Name = "label6";
			this.label6.Size = new Size (249, 13);
			this.label6.TabIndex = 20;
			this.label6.Text = "Working Folder:  The OSA Application Temp folder.";
			// 
			// txtWorkingFolder
			// 
			this.txtWorkingFolder.Location = new Point (40, 207);
			this.txtWorkingFolder.Name = "txtWorkingFolder";
			this.txtWorkingFolder.Size = new Size (455, 20);
			this.txtWorkingFolder.TabIndex = 19;
			this.txtWorkingFolder.TextChanged += new EventHandler (this.Any_TextChanged);
			this.txtWorkingFolder.Leave += new EventHandler (this.Any_Leave);
			// 
			// ctrl_SelectInstallFolder
			// 
			this.AutoScaleDimensions = new SizeF (6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add (this.cmdWorking);
			this.Controls.Add (this.label6);
			this.Controls.Add (this.txtWorkingFolder);
			this.Controls.Add (this.label5);
			this.Controls.Add (this.txtNodeName);
			this.Controls.Add (this.cmdLog);
			this.Controls.Add (this.label4);
			this.Controls.Add (this.txtLogFolder);
			this.Controls.Add (this.cmdBase);
			this.Controls.Add (this.label3);
			this.Controls.Add (this.txtBaseFolder);
			this.Controls.Add (this.label2);
			this.Controls.Add (this.label1);
			this.Name = "ctrl_SelectInstallFolder";
			this.Size = new Size (585, 332);
			// The page's own Leave also goes to Any_Leave, next to the Leave events of the three
			// text boxes.
			this.Leave += new EventHandler (this.Any_Leave);
			this.ResumeLayout (false);
			this.PerformLayout ();
		}

		#endregion
	}
}
