/*
 * Wizard page that lets the user choose the path of a file database and turns it into the
 * connection strings kept in SetupInfo. It loads only when the database-type page chose the file
 * option, which sets both DalType and DbInstallType. The textbox starts from SetupInfo.File_Db.
 * Browse can replace it through a save dialog that accepts existing files, and Next writes the
 * textbox back and builds ConnStr and CryptConnStr from it.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	public class ctrl_SelectDbConn_File : UserControl, ISetupCtrl
	{
		#region Fields...
		
		bool _initCalled = false;

		System.ComponentModel.IContainer components = null;
		Label label2;
		Button cmdBrowse;
		TextBox txtDbFile;
		Label label6;
		Label label5;
		SaveFileDialog file;

		#endregion

		#region Constructor...
		
		public ctrl_SelectDbConn_File()
		{
			InitializeComponent();
			txtDbFile.Text = SetupInfo.File_Db;
		}

		/// <summary>
		/// The status text is set on every visit, but the textbox is reloaded from File_Db only on
		/// the first visit, so a path typed before going Back is kept.
		/// </summary>
		public void Init ()
		{
			AppHelper.SetStatusText ("Status: Sql Lite File Database Setup.");
			if (_initCalled)
				return;

			_initCalled = true;
			txtDbFile.Text = SetupInfo.File_Db;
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
				// DalType is compared case-insensitively, so the "File" set by the database-type
				// page matches; both conditions must hold for the page to load.
				return (SetupInfo.DalType.ToLower () == "file" && SetupInfo.DbInstallType == DbInstallType.File);
			}
		}

		public bool BtnNextVisible
		{
			get { return true; }
		}

		public bool BtnNextEnabled
		{
			get
			{
				return true;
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
			// The textbox wins over any path picked earlier with Browse; for the default C:\CFT\Db
			// both strings become data source = 'C:\CFT\Db'.
			SetupInfo.File_Db = txtDbFile.Text;

			SetupInfo.ConnStr = "data source = '" + SetupInfo.File_Db + "'";
			SetupInfo.CryptConnStr = "data source = '" + SetupInfo.File_Db + "'";
			return true;
		}

		public bool BtnBackClicked ()
		{
			return true;
		}

		#endregion
		
		/// <summary>
		/// Performs the same copy and connection-string build as BtnNextClicked, without returning
		/// a result.
		/// </summary>
		void SetObjectFromControls ()
		{
			SetupInfo.File_Db = txtDbFile.Text;

			SetupInfo.ConnStr = "data source = '" + SetupInfo.File_Db + "'";
			SetupInfo.CryptConnStr = "data source = '" + SetupInfo.File_Db + "'";
		}

		void cmdBrowse_Click (object sender, EventArgs e)
		{
			// Proposes OSA.db in the folder of the current database path. For example, C:\CFT\Db
			// gives the folder C:\CFT and the proposal C:\CFT\OSA.db. If that folder does not
			// exist, it falls back to the base folder, and failing that to a bare file name with
			// no start folder.
			if(Directory.Exists (Path.GetDirectoryName (SetupInfo.File_Db)))
			{
				file.InitialDirectory = Path.GetDirectoryName (SetupInfo.File_Db);
				file.FileName = Path.Combine( file.InitialDirectory, "OSA.db");						
			}
			else if(Directory.Exists (Path.GetDirectoryName (SetupInfo.BaseFolder)))
			{
				file.InitialDirectory = SetupInfo.BaseFolder;
				file.FileName = Path.Combine (file.InitialDirectory, "OSA.db");
			}
			else
			{
				file.FileName = "OSA.db";
			}

			// On cancel the textbox and File_Db are left unchanged; the button state is refreshed
			// either way.
			if(file.ShowDialog () == System.Windows.Forms.DialogResult.OK)
			{
				txtDbFile.Text = file.FileName;
				SetupInfo.File_Db = file.FileName;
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

		void InitializeComponent ()
		{
			this.label2 = new Label ();
			this.cmdBrowse = new Button ();
			this.txtDbFile = new TextBox ();
			this.label6 = new Label ();
			this.label5 = new Label ();
			this.file = new SaveFileDialog ();
			this.SuspendLayout ();
			// 
			// label2
			// 
			this.label2.Location = new Point (51, 66);
			this.label2.Name = "label2";
			this.label2.Size = new Size (538, 32);
			this.label2.TabIndex = 85;
			this.label2.Text = "Set your file database path here.  If the file exists, it will be used.  If it does not exist, then a new Database file will be created for you.\r\n";
			// 
			// cmdBrowse
			// 
			this.cmdBrowse.Location = new Point (483, 114);
			this.cmdBrowse.Name = "cmdBrowse";
			this.cmdBrowse.Size = new Size (81, 33);
			this.cmdBrowse.TabIndex = 83;
			this.cmdBrowse.Text = "Browse";
			this.cmdBrowse.UseVisualStyleBackColor = true;
			this.cmdBrowse.Click += new EventHandler (this.cmdBrowse_Click);
			// 
			// txtDbFile
			// 
			this.txtDbFile.Location = new Point (145, 121);
			this.txtDbFile.Name = "txtDbFile";
			this.txtDbFile.Size = new Size (320, 20);
			this.txtDbFile.TabIndex = 73;
			// 
			// label6
			// 
			this.label6.Location = new Point (61, 120);
			this.label6.Name = "label6";
			this.label6.Size = new Size (78, 23);
			this.label6.TabIndex = 74;
			this.label6.Text = "Full Path:";
			this.label6.TextAlign = ContentAlignment.MiddleRight;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new Font ("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label5.Location = new Point (33, 31);
			this.label5.Name = "label5";
			this.label5.Size = new Size (246, 20);
			this.label5.TabIndex = 72;
			this.label5.Text = "File Database Setup (SQLite)";
			// 
			// file
			// 
			this.file.AddExtension = false;
			this.file.OverwritePrompt = false;
			this.file.SupportMultiDottedExtensions = true;
			this.file.Title = "Select OSA File Database";
			// 
			// ctrlDbSetup_6_File
			// 
			this.AutoScaleDimensions = new SizeF (6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add (this.label2);
			this.Controls.Add (this.cmdBrowse);
			this.Controls.Add (this.txtDbFile);
			this.Controls.Add (this.label6);
			this.Controls.Add (this.label5);
			this.Name = "ctrlDbSetup_6_File";
			this.Size = new Size (807, 410);
			this.ResumeLayout (false);
			this.PerformLayout ();
		}

		#endregion
	}
}
