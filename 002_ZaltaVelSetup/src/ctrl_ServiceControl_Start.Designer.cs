using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	partial class ctrl_ServiceControl_Start : UserControl, ISetupCtrl
	{
		private IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			label2 = new Label();
			label5 = new Label();
			cmdStart = new Button();
			cmdSkip = new Button();
			base.SuspendLayout();
			label2.Location = new Point(45, 58);
			label2.Name = "label2";
			label2.Size = new Size(503, 45);
			label2.TabIndex = 38;
			label2.Text = "Click 'Start Service' to start the PrireNia Secure Cloud Fax OSA service.  Hit Next when the service successfully stops.  You can skip this step by clicking 'Skip'.";
			label5.AutoSize = true;
			label5.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
			label5.Location = new Point(27, 23);
			label5.Name = "label5";
			label5.Size = new Size(131, 20);
			label5.TabIndex = 37;
			label5.Text = "Service Control";
			cmdStart.Location = new Point(48, 106);
			cmdStart.Name = "cmdStart";
			cmdStart.Size = new Size(90, 29);
			cmdStart.TabIndex = 35;
			cmdStart.Text = "Start Service";
			cmdStart.UseVisualStyleBackColor = true;
			cmdStart.Click += cmdStart_Click;
			cmdSkip.Location = new Point(170, 106);
			cmdSkip.Name = "cmdSkip";
			cmdSkip.Size = new Size(90, 29);
			cmdSkip.TabIndex = 39;
			cmdSkip.Text = "Skip";
			cmdSkip.UseVisualStyleBackColor = true;
			cmdSkip.Click += cmdSkip_Click;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(cmdSkip);
			base.Controls.Add(label2);
			base.Controls.Add(label5);
			base.Controls.Add(cmdStart);
			base.Name = "ctrl_ServiceControl_Start";
			base.Size = new Size(655, 337);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private Label label2;
		private Label label5;
		private Button cmdStart;
		private Button cmdSkip;
	}
}
