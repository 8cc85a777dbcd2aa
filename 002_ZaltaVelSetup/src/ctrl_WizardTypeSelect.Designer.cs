namespace ZaltaVel.Setup
{
    partial class ctrl_WizardTypeSelect
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrl_WizardTypeSelect));
            this.label5 = new System.Windows.Forms.Label();
            this.lblNewInstallDesc = new System.Windows.Forms.Label();
            this.chkNewInstall = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lblInstall = new System.Windows.Forms.Label();
            this.lblUpdate = new System.Windows.Forms.Label();
            this.lblUpdateDesc = new System.Windows.Forms.Label();
            this.chkUpdate = new System.Windows.Forms.CheckBox();
            this.lblUninstall = new System.Windows.Forms.Label();
            this.lblUninstallDesc = new System.Windows.Forms.Label();
            this.chkUninstall = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(27, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(320, 20);
            this.label5.TabIndex = 43;
            this.label5.Text = "Install, Update, Or Remove Installation";
            // 
            // lblNewInstallDesc
            // 
            this.lblNewInstallDesc.Location = new System.Drawing.Point(63, 122);
            this.lblNewInstallDesc.Name = "lblNewInstallDesc";
            this.lblNewInstallDesc.Size = new System.Drawing.Size(512, 26);
            this.lblNewInstallDesc.TabIndex = 53;
            this.lblNewInstallDesc.Text = "You can install a new instance of the PrireNia Secure Cloud Fax OSA service and/or" +
    " client tools, or you can add another installation of PrireNia Secure Cloud Fax O" +
    "SA App.";
            // 
            // chkNewInstall
            // 
            this.chkNewInstall.AutoSize = true;
            this.chkNewInstall.Location = new System.Drawing.Point(41, 99);
            this.chkNewInstall.Name = "chkNewInstall";
            this.chkNewInstall.Size = new System.Drawing.Size(15, 14);
            this.chkNewInstall.TabIndex = 51;
            this.chkNewInstall.UseVisualStyleBackColor = true;
            this.chkNewInstall.CheckedChanged += new System.EventHandler(this.chkNewInstall_CheckedChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(30, 66);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(503, 23);
            this.label4.TabIndex = 49;
            this.label4.Text = "Please select the your desired installation action.\r\n";
            // 
            // lblInstall
            // 
            this.lblInstall.AutoSize = true;
            this.lblInstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstall.Location = new System.Drawing.Point(62, 95);
            this.lblInstall.Name = "lblInstall";
            this.lblInstall.Size = new System.Drawing.Size(238, 18);
            this.lblInstall.TabIndex = 56;
            this.lblInstall.Text = "New Install or Additional Install";
            this.lblInstall.Click += new System.EventHandler(this.lblInstall_Click);
            // 
            // lblUpdate
            // 
            this.lblUpdate.AutoSize = true;
            this.lblUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUpdate.Location = new System.Drawing.Point(62, 165);
            this.lblUpdate.Name = "lblUpdate";
            this.lblUpdate.Size = new System.Drawing.Size(136, 18);
            this.lblUpdate.TabIndex = 59;
            this.lblUpdate.Text = "Update or Repair";
            this.lblUpdate.Click += new System.EventHandler(this.lblUpdate_Click);
            // 
            // lblUpdateDesc
            // 
            this.lblUpdateDesc.Location = new System.Drawing.Point(63, 192);
            this.lblUpdateDesc.Name = "lblUpdateDesc";
            this.lblUpdateDesc.Size = new System.Drawing.Size(512, 26);
            this.lblUpdateDesc.TabIndex = 58;
            this.lblUpdateDesc.Text = "You can update or repair an existing installation of PrireNia Secure Cloud Fax OSA" +
    " App.  You will be asked to identify the installation that you wish to upgrade o" +
    "r repair.";
            // 
            // chkUpdate
            // 
            this.chkUpdate.AutoSize = true;
            this.chkUpdate.Location = new System.Drawing.Point(41, 169);
            this.chkUpdate.Name = "chkUpdate";
            this.chkUpdate.Size = new System.Drawing.Size(15, 14);
            this.chkUpdate.TabIndex = 57;
            this.chkUpdate.UseVisualStyleBackColor = true;
            this.chkUpdate.CheckedChanged += new System.EventHandler(this.chkUpdate_CheckedChanged);
            // 
            // lblUninstall
            // 
            this.lblUninstall.AutoSize = true;
            this.lblUninstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUninstall.Location = new System.Drawing.Point(62, 238);
            this.lblUninstall.Name = "lblUninstall";
            this.lblUninstall.Size = new System.Drawing.Size(73, 18);
            this.lblUninstall.TabIndex = 62;
            this.lblUninstall.Text = "Uninstall";
            this.lblUninstall.Click += new System.EventHandler(this.lblUninstall_Click);
            // 
            // lblUninstallDesc
            // 
            this.lblUninstallDesc.Location = new System.Drawing.Point(63, 265);
            this.lblUninstallDesc.Name = "lblUninstallDesc";
            this.lblUninstallDesc.Size = new System.Drawing.Size(512, 50);
            this.lblUninstallDesc.TabIndex = 61;
            this.lblUninstallDesc.Text = resources.GetString("lblUninstallDesc.Text");
            // 
            // chkUninstall
            // 
            this.chkUninstall.AutoSize = true;
            this.chkUninstall.Location = new System.Drawing.Point(41, 242);
            this.chkUninstall.Name = "chkUninstall";
            this.chkUninstall.Size = new System.Drawing.Size(15, 14);
            this.chkUninstall.TabIndex = 60;
            this.chkUninstall.UseVisualStyleBackColor = true;
            this.chkUninstall.CheckedChanged += new System.EventHandler(this.chkUninstall_CheckedChanged);
            // 
            // ctrl_WizardTypeSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblUninstall);
            this.Controls.Add(this.lblUninstallDesc);
            this.Controls.Add(this.chkUninstall);
            this.Controls.Add(this.lblUpdate);
            this.Controls.Add(this.lblUpdateDesc);
            this.Controls.Add(this.chkUpdate);
            this.Controls.Add(this.lblInstall);
            this.Controls.Add(this.lblNewInstallDesc);
            this.Controls.Add(this.chkNewInstall);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Name = "ctrl_WizardTypeSelect";
            this.Size = new System.Drawing.Size(728, 350);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblNewInstallDesc;
        private System.Windows.Forms.CheckBox chkNewInstall;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblInstall;
        private System.Windows.Forms.Label lblUpdate;
        private System.Windows.Forms.Label lblUpdateDesc;
        private System.Windows.Forms.CheckBox chkUpdate;
        private System.Windows.Forms.Label lblUninstall;
        private System.Windows.Forms.Label lblUninstallDesc;
        private System.Windows.Forms.CheckBox chkUninstall;
    }
}
