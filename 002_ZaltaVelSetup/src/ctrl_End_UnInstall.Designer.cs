using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	partial class ctrl_End_UnInstall : UserControl, ISetupCtrl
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
			cmdFinish = new Button();
			base.SuspendLayout();
			label2.Location = new Point(45, 58);
			label2.Name = "label2";
			label2.Size = new Size(503, 23);
			label2.TabIndex = 38;
			label2.Text = "The PrireNia Secure Cloud Fax OSA uninstall is complete.  Click Finish to end.";
			label5.AutoSize = true;
			label5.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
			label5.Location = new Point(27, 23);
			label5.Name = "label5";
			label5.Size = new Size(162, 20);
			label5.TabIndex = 37;
			label5.Text = "UnInstall Complete";
			cmdFinish.Location = new Point(48, 105);
			cmdFinish.Name = "cmdFinish";
			cmdFinish.Size = new Size(90, 29);
			cmdFinish.TabIndex = 35;
			cmdFinish.Text = "Finish";
			cmdFinish.UseVisualStyleBackColor = true;
			cmdFinish.Click += cmdFinish_Click;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(label2);
			base.Controls.Add(label5);
			base.Controls.Add(cmdFinish);
			base.Name = "ctrl_End_UnInstall";
			base.Size = new Size(655, 337);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private Label label2;
		private Label label5;
		private Button cmdFinish;
	}
}
