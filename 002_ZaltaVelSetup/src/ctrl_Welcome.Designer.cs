namespace ZaltaVel.Setup
{
	partial class ctrl_Welcome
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
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblDesc = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTitle.Location = new System.Drawing.Point(22, 25);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(560, 48);
			this.lblTitle.TabIndex = 0;
			// 
			// lblDesc
			// 
			this.lblDesc.Location = new System.Drawing.Point(42, 85);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(503, 60);
			this.lblDesc.TabIndex = 1;
			this.lblDesc.Text = "This wizard installs, updates or removes the OSA App service on this machine. Click Next to continue.";
			// 
			// ctrl_Welcome
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblDesc);
			this.Controls.Add(this.lblTitle);
			this.Name = "ctrl_Welcome";
			this.Size = new System.Drawing.Size(603, 283);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblDesc;
	}
}
