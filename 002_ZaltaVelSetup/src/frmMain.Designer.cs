namespace ZaltaVel.Setup
{
	partial class frmMain
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.pnlHeader = new System.Windows.Forms.Panel();
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.lblBrand = new System.Windows.Forms.Label();
			this.pnlContent = new System.Windows.Forms.Panel();
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.pnlHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlHeader
			// 
			this.pnlHeader.BackColor = System.Drawing.SystemColors.Window;
			this.pnlHeader.Controls.Add(this.picLogo);
			this.pnlHeader.Controls.Add(this.lblBrand);
			this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlHeader.Location = new System.Drawing.Point(0, 0);
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new System.Drawing.Size(784, 72);
			this.pnlHeader.TabIndex = 0;
			// 
			// picLogo
			// 
			this.picLogo.Location = new System.Drawing.Point(12, 6);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(200, 60);
			this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picLogo.TabIndex = 0;
			this.picLogo.TabStop = false;
			// 
			// lblBrand
			// 
			this.lblBrand.AutoSize = true;
			this.lblBrand.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblBrand.Location = new System.Drawing.Point(226, 20);
			this.lblBrand.Name = "lblBrand";
			this.lblBrand.Size = new System.Drawing.Size(0, 29);
			this.lblBrand.TabIndex = 1;
			// 
			// pnlContent
			// 
			this.pnlContent.Location = new System.Drawing.Point(12, 78);
			this.pnlContent.Name = "pnlContent";
			this.pnlContent.Size = new System.Drawing.Size(760, 370);
			this.pnlContent.TabIndex = 1;
			// 
			// lblStatus
			// 
			this.lblStatus.AutoEllipsis = true;
			this.lblStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblStatus.Location = new System.Drawing.Point(12, 458);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(560, 36);
			this.lblStatus.TabIndex = 2;
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnBack
			// 
			this.btnBack.Location = new System.Drawing.Point(584, 460);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(90, 32);
			this.btnBack.TabIndex = 3;
			this.btnBack.Text = "< Back";
			this.btnBack.UseVisualStyleBackColor = false;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnNext
			// 
			this.btnNext.Location = new System.Drawing.Point(682, 460);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(90, 32);
			this.btnNext.TabIndex = 4;
			this.btnNext.Text = "Next >";
			this.btnNext.UseVisualStyleBackColor = false;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(784, 504);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.pnlContent);
			this.Controls.Add(this.pnlHeader);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.pnlHeader.ResumeLayout(false);
			this.pnlHeader.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Panel pnlHeader;
		private System.Windows.Forms.PictureBox picLogo;
		private System.Windows.Forms.Label lblBrand;
		private System.Windows.Forms.Panel pnlContent;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnNext;
	}
}
