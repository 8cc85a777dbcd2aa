namespace ZaltaVel.Setup
{
    partial class ctrl_End_Install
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrl_End_Install));
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cmdFinish = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtAdmin = new System.Windows.Forms.TextBox();
            this.cmdOpenAdmin = new System.Windows.Forms.Button();
            this.txtMfp = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(45, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(503, 51);
            this.label2.TabIndex = 38;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(27, 23);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(139, 20);
            this.label5.TabIndex = 37;
            this.label5.Text = "Install Complete";
            // 
            // cmdFinish
            // 
            this.cmdFinish.Location = new System.Drawing.Point(45, 270);
            this.cmdFinish.Name = "cmdFinish";
            this.cmdFinish.Size = new System.Drawing.Size(90, 29);
            this.cmdFinish.TabIndex = 35;
            this.cmdFinish.Text = "Finish";
            this.cmdFinish.UseVisualStyleBackColor = true;
            this.cmdFinish.Click += new System.EventHandler(this.cmdFinish_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(68, 121);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(311, 29);
            this.label1.TabIndex = 39;
            this.label1.Text = "OSA App Admin Url - Use this Url in your browser to access the OSA Application Ad" +
    "min website.  ";
            // 
            // txtAdmin
            // 
            this.txtAdmin.Location = new System.Drawing.Point(71, 153);
            this.txtAdmin.Name = "txtAdmin";
            this.txtAdmin.ReadOnly = true;
            this.txtAdmin.Size = new System.Drawing.Size(308, 20);
            this.txtAdmin.TabIndex = 40;
            // 
            // cmdOpenAdmin
            // 
            this.cmdOpenAdmin.Location = new System.Drawing.Point(395, 144);
            this.cmdOpenAdmin.Name = "cmdOpenAdmin";
            this.cmdOpenAdmin.Size = new System.Drawing.Size(105, 29);
            this.cmdOpenAdmin.TabIndex = 41;
            this.cmdOpenAdmin.Text = "Open In Browser";
            this.cmdOpenAdmin.UseVisualStyleBackColor = true;
            this.cmdOpenAdmin.Click += new System.EventHandler(this.cmdOpenAdmin_Click);
            // 
            // txtMfp
            // 
            this.txtMfp.Location = new System.Drawing.Point(71, 226);
            this.txtMfp.Name = "txtMfp";
            this.txtMfp.ReadOnly = true;
            this.txtMfp.Size = new System.Drawing.Size(308, 20);
            this.txtMfp.TabIndex = 43;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(68, 196);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(311, 27);
            this.label3.TabIndex = 42;
            this.label3.Text = "OSA App Url - Use this Url when configuring your Sharp MFP device to use the OSA a" +
    "pplication.";
            // 
            // ctrl_End_Install
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtMfp);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmdOpenAdmin);
            this.Controls.Add(this.txtAdmin);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cmdFinish);
            this.Name = "ctrl_End_Install";
            this.Size = new System.Drawing.Size(655, 337);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button cmdFinish;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtAdmin;
        private System.Windows.Forms.Button cmdOpenAdmin;
        private System.Windows.Forms.TextBox txtMfp;
        private System.Windows.Forms.Label label3;
    }
}
