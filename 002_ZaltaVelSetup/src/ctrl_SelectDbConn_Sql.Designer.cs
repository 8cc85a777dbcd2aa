namespace ZaltaVel.Setup
{
    partial class ctrl_SelectDbConn_Sql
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrl_SelectDbConn_Sql));
            this.lblTitle = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.txtServerName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.chkPersistSecurity = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.chkTrustedConnection = new System.Windows.Forms.CheckBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.lblUser = new System.Windows.Forms.Label();
            this.lblPass = new System.Windows.Forms.Label();
            this.txtPass = new System.Windows.Forms.TextBox();
            this.txtConnString = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.cboDatabase = new System.Windows.Forms.ComboBox();
            this.lblDesc = new System.Windows.Forms.Label();
            this.cmdEdit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(21, 19);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(334, 20);
            this.lblTitle.TabIndex = 31;
            this.lblTitle.Text = "MS SQL Server Setup (New/Existing DB)";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(64, 304);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(81, 33);
            this.button1.TabIndex = 67;
            this.button1.Text = "Test";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.cmdTest_Click);
            // 
            // txtServerName
            // 
            this.txtServerName.Location = new System.Drawing.Point(142, 94);
            this.txtServerName.Name = "txtServerName";
            this.txtServerName.Size = new System.Drawing.Size(209, 20);
            this.txtServerName.TabIndex = 54;
            this.txtServerName.TextChanged += new System.EventHandler(this.txtServerName_TextChanged);
            this.txtServerName.Leave += new System.EventHandler(this.txtServerName_Leave);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(58, 93);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(78, 23);
            this.label6.TabIndex = 55;
            this.label6.Text = "Server Name:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkPersistSecurity
            // 
            this.chkPersistSecurity.AutoSize = true;
            this.chkPersistSecurity.Location = new System.Drawing.Point(142, 149);
            this.chkPersistSecurity.Name = "chkPersistSecurity";
            this.chkPersistSecurity.Size = new System.Drawing.Size(98, 17);
            this.chkPersistSecurity.TabIndex = 64;
            this.chkPersistSecurity.Text = "Persist Security";
            this.chkPersistSecurity.UseVisualStyleBackColor = true;
            this.chkPersistSecurity.CheckedChanged += new System.EventHandler(this.chkPersistSecurity_CheckedChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(58, 185);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(78, 23);
            this.label7.TabIndex = 57;
            this.label7.Text = "Database:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkTrustedConnection
            // 
            this.chkTrustedConnection.AutoSize = true;
            this.chkTrustedConnection.Location = new System.Drawing.Point(142, 129);
            this.chkTrustedConnection.Name = "chkTrustedConnection";
            this.chkTrustedConnection.Size = new System.Drawing.Size(119, 17);
            this.chkTrustedConnection.TabIndex = 63;
            this.chkTrustedConnection.Text = "Trusted Connection";
            this.chkTrustedConnection.UseVisualStyleBackColor = true;
            this.chkTrustedConnection.CheckedChanged += new System.EventHandler(this.chkTrustedConnection_CheckedChanged);
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(352, 124);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(209, 20);
            this.txtUser.TabIndex = 58;
            this.txtUser.TextChanged += new System.EventHandler(this.txtUser_TextChanged);
            this.txtUser.Leave += new System.EventHandler(this.txtUserName_Leave);
            // 
            // lblUser
            // 
            this.lblUser.Location = new System.Drawing.Point(268, 123);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(78, 23);
            this.lblUser.TabIndex = 59;
            this.lblUser.Text = "User Name:";
            this.lblUser.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPass
            // 
            this.lblPass.Location = new System.Drawing.Point(268, 149);
            this.lblPass.Name = "lblPass";
            this.lblPass.Size = new System.Drawing.Size(78, 23);
            this.lblPass.TabIndex = 61;
            this.lblPass.Text = "Password:";
            this.lblPass.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtPass
            // 
            this.txtPass.Location = new System.Drawing.Point(352, 150);
            this.txtPass.Name = "txtPass";
            this.txtPass.PasswordChar = '*';
            this.txtPass.Size = new System.Drawing.Size(209, 20);
            this.txtPass.TabIndex = 60;
            this.txtPass.TextChanged += new System.EventHandler(this.txtPass_TextChanged);
            this.txtPass.Leave += new System.EventHandler(this.txtPassword_Leave);
            // 
            // txtConnString
            // 
            this.txtConnString.Location = new System.Drawing.Point(61, 245);
            this.txtConnString.Multiline = true;
            this.txtConnString.Name = "txtConnString";
            this.txtConnString.ReadOnly = true;
            this.txtConnString.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtConnString.Size = new System.Drawing.Size(379, 53);
            this.txtConnString.TabIndex = 19;
            this.txtConnString.TextChanged += new System.EventHandler(this.txtConnString_TextChanged);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(61, 229);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(94, 13);
            this.lblInfo.TabIndex = 20;
            this.lblInfo.Text = "Connection String:";
            // 
            // cboDatabase
            // 
            this.cboDatabase.FormattingEnabled = true;
            this.cboDatabase.Location = new System.Drawing.Point(142, 187);
            this.cboDatabase.Name = "cboDatabase";
            this.cboDatabase.Size = new System.Drawing.Size(209, 21);
            this.cboDatabase.TabIndex = 68;
            this.cboDatabase.SelectedIndexChanged += new System.EventHandler(this.cboDatabase_SelectedIndexChanged);
            this.cboDatabase.TextChanged += new System.EventHandler(this.cboDatabase_TextChanged);
            this.cboDatabase.Enter += new System.EventHandler(this.cboDatabase_Enter);
            this.cboDatabase.Leave += new System.EventHandler(this.cboDatabase_Leave);
            // 
            // lblDesc
            // 
            this.lblDesc.Location = new System.Drawing.Point(35, 50);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(538, 32);
            this.lblDesc.TabIndex = 69;
            this.lblDesc.Text = resources.GetString("lblDesc.Text");
            // 
            // cmdEdit
            // 
            this.cmdEdit.Location = new System.Drawing.Point(446, 245);
            this.cmdEdit.Name = "cmdEdit";
            this.cmdEdit.Size = new System.Drawing.Size(86, 33);
            this.cmdEdit.TabIndex = 70;
            this.cmdEdit.Text = "Edit";
            this.cmdEdit.UseVisualStyleBackColor = true;
            this.cmdEdit.Click += new System.EventHandler(this.cmdEdit_Click);
            // 
            // ctrl_12_DbSetup_Sql
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmdEdit);
            this.Controls.Add(this.lblDesc);
            this.Controls.Add(this.cboDatabase);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.txtServerName);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.chkPersistSecurity);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.chkTrustedConnection);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.lblPass);
            this.Controls.Add(this.txtPass);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.txtConnString);
            this.Name = "ctrl_12_DbSetup_Sql";
            this.Size = new System.Drawing.Size(635, 363);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox txtServerName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox chkPersistSecurity;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox chkTrustedConnection;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.Label lblPass;
        private System.Windows.Forms.TextBox txtPass;
        private System.Windows.Forms.TextBox txtConnString;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.ComboBox cboDatabase;
        private System.Windows.Forms.Label lblDesc;
        private System.Windows.Forms.Button cmdEdit;

    }
}
