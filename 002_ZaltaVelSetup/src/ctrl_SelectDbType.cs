/*
 * Wizard page where the user picks one of three database deployments: a file database, an existing
 * SQL Server database or a new SQL Server database. The three check boxes act as a single choice.
 * Checking one clears the other two and at once writes the matching DbInstallType and DalType into
 * SetupInfo. Each checkbox handler ends with AppHelper.UpdateButtonState, and Next is enabled
 * while any box is checked. Clicking a description label toggles its box, so the same handler
 * runs. The new SQL option is hidden for installs without the service.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	public class ctrl_SelectDbType : UserControl, ISetupCtrl
	{
		#region Fields...
		
		/// <summary>
		/// Init returns early once this is true, and it is exposed through InitCalled.
		/// </summary>
		bool _initCalled = false;

		System.ComponentModel.IContainer components = null;
		Label lblFile;
		Label lblSqlExisting;
		CheckBox chkFile;
		CheckBox chkSqlExisting;
		Label label2;
		Label label1;
		Label lblSqlNew;
		CheckBox chkSqlNew;

		#endregion

		#region Constructor...
		
		public ctrl_SelectDbType()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The status text is set on every call, before the early return, so returning to this page
		/// still refreshes it.
		/// </summary>
		public void Init ()
		{
			AppHelper.SetStatusText ("Status: Select a Database Installation Type.");
			if (_initCalled)
         {
				return;
         }

         // The new SQL option is offered only for installs that include the service. Hiding the
         // box also unchecks it.
         chkSqlNew.Visible = (SetupInfo.ServerInstall);
         if (!SetupInfo.ServerInstall) chkSqlNew.Checked = false;
         lblSqlNew.Visible = (SetupInfo.ServerInstall);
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

		public bool BtnNextEnabled
		{
			get
			{
				// Unchecking the only checked box disables Next. SetupInfo keeps the last type
				// that was chosen, because the handlers write SetupInfo only when a box becomes
				// checked.
				return (chkFile.Checked || chkSqlNew.Checked || chkSqlExisting.Checked);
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
		
		/// <summary>
		/// No validation happens here, because the checkbox handlers have already stored the choice
		/// in SetupInfo.
		/// </summary>
		public bool BtnNextClicked ()
		{
			return true;
		}

		public bool BtnBackClicked ()
		{
			return true;
		}

		#endregion

		/// <summary>
		/// Clearing the other two boxes fires their CheckedChanged handlers as well. Since those
		/// boxes end up unchecked, those handlers only refresh the buttons and do not overwrite the
		/// type chosen here.
		/// </summary>
		void chkSqlExisting_CheckedChanged (object sender, EventArgs e)
		{
			if (chkSqlExisting.Checked)
			{
				chkSqlNew.Checked = false;
				chkFile.Checked = false;
				SetupInfo.DbInstallType = DbInstallType.Sql_Existing;

            // SetSetupInfo compares DalType against "File", so any value other than "File" later
            // maps back to Sql_Existing.
            SetupInfo.DalType = "SQL";

				AppHelper.SetStatusText ("Database Type : Use an Existing SQL Server Database. Hit Next to Continue.");
            }

			AppHelper.UpdateButtonState ();
		}

		/// <summary>
		/// Works like the existing-SQL handler but records Sql_New, the only handler that sets that
		/// type.
		/// </summary>
		void chkSqlNew_CheckedChanged (object sender, EventArgs e)
		{
			if (chkSqlNew.Checked)
			{
				chkSqlExisting.Checked = false;
				chkFile.Checked = false;
				SetupInfo.DbInstallType = DbInstallType.Sql_New;

            // Stored as "SQL" like the existing option, so DalType alone cannot tell the new and
            // existing SQL choices apart.
            SetupInfo.DalType = "SQL";

				AppHelper.SetStatusText ("Database Type : Use an New SQL Server Database. Hit Next to Continue.");
            }

			AppHelper.UpdateButtonState ();
		}

		/// <summary>
		/// The only handler that sets DalType to "File", the value SetSetupInfo tests to choose
		/// DbInstallType.File.
		/// </summary>
		void chkFile_CheckedChanged (object sender, EventArgs e)
		{
			if (chkFile.Checked)
			{
				chkSqlExisting.Checked = false;
				chkSqlNew.Checked = false;
				SetupInfo.DbInstallType = DbInstallType.File;

				SetupInfo.DalType = "File";

				AppHelper.SetStatusText ("Database Type : Use a new or existing SQLite File Database.");
			}

			AppHelper.UpdateButtonState ();
		}

		/// <summary>
		/// Toggles rather than sets, so clicking the label of a box that is already checked
		/// unchecks it and disables Next.
		/// </summary>
		void lblFile_Click (object sender, EventArgs e)
		{
			chkFile.Checked = !chkFile.Checked;
		}

		/// <summary>
		/// While the new SQL box is hidden its label is hidden too, so this toggle cannot fire for
		/// client-only installs.
		/// </summary>
		void lblSqlNew_Click (object sender, EventArgs e)
		{
			chkSqlNew.Checked = !chkSqlNew.Checked;
		}

		void lblSqlExisting_Click (object sender, EventArgs e)
		{
			chkSqlExisting.Checked = !chkSqlExisting.Checked;
		}

		#region Component Designer generated code...

		/// <summary>
		/// Disposes the designer's component container, which may be null, before the base control
		/// releases its child controls.
		/// </summary>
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
			// The resource manager is used only for lblFile's text, which comes from the control's
			// resource file rather than from a literal.
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (ctrl_SelectDbType));
			this.lblFile = new Label ();
			this.lblSqlExisting = new Label ();
			this.chkFile = new CheckBox ();
			this.chkSqlExisting = new CheckBox ();
			this.label2 = new Label ();
			this.label1 = new Label ();
			this.lblSqlNew = new Label ();
			this.chkSqlNew = new CheckBox ();
			// Layout is suspended while the children are created and positioned, then resumed once
			// at the end.
			this.SuspendLayout ();
			// 
			// lblFile
			// 
			this.lblFile.Location = new Point (55, 87);
			this.lblFile.Name = "lblFile";
			this.lblFile.Size = new Size (512, 40);
			this.lblFile.TabIndex = 13;
			this.lblFile.Text = resources.GetString ("lblFile.Text");
			this.lblFile.Click += new EventHandler (this.lblFile_Click);
			// 
			// lblSqlExisting
			// 
			this.lblSqlExisting.Location = new Point (55, 137);
			this.lblSqlExisting.Name = "lblSqlExisting";
			this.lblSqlExisting.Size = new Size (512, 37);
			this.lblSqlExisting.TabIndex = 12;
			this.lblSqlExisting.Text = "MS SQL Server (Existing) - Connect to an existing SQL Server OSA database.  The Client tools and Service will use an existing database.  This option is used for Multi-Node HA service deployments.";
			this.lblSqlExisting.Click += new EventHandler (this.lblSqlExisting_Click);
			// 
			// chkFile
			// 
			this.chkFile.AutoSize = true;
			this.chkFile.Location = new Point (34, 97);
			this.chkFile.Name = "chkFile";
			this.chkFile.Size = new Size (15, 14);
			this.chkFile.TabIndex = 11;
			this.chkFile.UseVisualStyleBackColor = true;
			// Each box raises its own handler, and each handler runs again when another handler
			// clears its box.
			this.chkFile.CheckedChanged += new EventHandler (this.chkFile_CheckedChanged);
			// 
			// chkSqlExisting
			// 
			this.chkSqlExisting.AutoSize = true;
			this.chkSqlExisting.Location = new Point (34, 143);
			this.chkSqlExisting.Name = "chkSqlExisting";
			this.chkSqlExisting.Size = new Size (15, 14);
			this.chkSqlExisting.TabIndex = 10;
			this.chkSqlExisting.UseVisualStyleBackColor = true;
			this.chkSqlExisting.CheckedChanged += new EventHandler (this.chkSqlExisting_CheckedChanged);
			// 
			// label2
			// 
			this.label2.Location = new Point (23, 64);
			this.label2.Name = "label2";
			this.label2.Size = new Size (503, 23);
			this.label2.TabIndex = 9;
			this.label2.Text = "Please select your database deployment type.\r\n";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new Font ("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new Point (22, 22);
			this.label1.Name = "label1";
			this.label1.Size = new Size (130, 20);
			this.label1.TabIndex = 8;
			this.label1.Text = "Database Type";
			// 
			// lblSqlNew
			// 
			this.lblSqlNew.Location = new Point (55, 185);
			this.lblSqlNew.Name = "lblSqlNew";
			this.lblSqlNew.Size = new Size (512, 26);
			this.lblSqlNew.TabIndex = 14;
			this.lblSqlNew.Text = "MS SQL Server (New) - You will have to provide your own SQL server instance and an empty database.  This wizard will deploy OSA Tables and other database objects into that Database instance.";
			this.lblSqlNew.Click += new EventHandler (this.lblSqlNew_Click);
			// 
			// chkSqlNew
			// 
			this.chkSqlNew.AutoSize = true;
			// Sits at the same vertical position as lblSqlNew, so the box lines up with the first
			// line of its description.
			this.chkSqlNew.Location = new Point (34, 185);
			this.chkSqlNew.Name = "chkSqlNew";
			this.chkSqlNew.Size = new Size (15, 14);
			this.chkSqlNew.TabIndex = 15;
			this.chkSqlNew.UseVisualStyleBackColor = true;
			this.chkSqlNew.CheckedChanged += new EventHandler (this.chkSqlNew_CheckedChanged);
			// 
			// ctrl_SelectDbType
			// 
			this.AutoScaleDimensions = new SizeF (6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			// Only the controls added here are shown, and the order they are added in sets their
			// z-order on the page.
			this.Controls.Add (this.chkSqlNew);
			this.Controls.Add (this.lblSqlNew);
			this.Controls.Add (this.lblFile);
			this.Controls.Add (this.lblSqlExisting);
			this.Controls.Add (this.chkFile);
			this.Controls.Add (this.chkSqlExisting);
			this.Controls.Add (this.label2);
			this.Controls.Add (this.label1);
			this.Name = "ctrl_SelectDbType";
			this.Size = new Size (603, 283);
			this.ResumeLayout (false);
			this.PerformLayout ();
		}

		#endregion
	}
}
