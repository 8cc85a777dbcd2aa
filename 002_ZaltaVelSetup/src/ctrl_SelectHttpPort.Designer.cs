using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	partial class ctrl_SelectHttpPort : UserControl, ISetupCtrl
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
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrl_SelectHttpPort));
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(23, 69);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(503, 48);
			this.label2.TabIndex = 9;
			this.label2.Text = resources.GetString("label2.Text");
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(22, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(161, 20);
			this.label1.TabIndex = 8;
			this.label1.Text = "HTTP Listener Port";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(35, 139);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(29, 13);
			this.label3.TabIndex = 13;
			this.label3.Text = "Port:";
			// 
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(70, 136);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(122, 20);
			this.txtPort.TabIndex = 12;
			this.txtPort.TextChanged += new System.EventHandler(this.txtPort_TextChanged);
			this.txtPort.Leave += new System.EventHandler(this.txtPort_Leave);
			// 
			// ctrl_SelectHttpPort
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtPort);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "ctrl_SelectHttpPort";
			this.Size = new System.Drawing.Size(603, 283);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtPort;
	}
}
