using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
  partial class ctrl_UninstallCleanup : UserControl, ISetupCtrl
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
      label5 = new Label();
      label2 = new Label();
      label1 = new Label();
      cmdStart = new Button();
      txtStatus = new TextBox();
      base.SuspendLayout();
      label5.AutoSize = true;
      label5.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
      label5.Location = new Point(27, 23);
      label5.Name = "label5";
      label5.Size = new Size(437, 20);
      label5.TabIndex = 41;
      label5.Text = "Uninstall PrireNia Secure Cloud Fax OSA Application";
      label2.Location = new Point(48, 63);
      label2.Name = "label2";
      label2.Size = new Size(554, 36);
      label2.TabIndex = 45;
      label2.Text = "Click Start to begin the uninstall.  The OSA App files, temp files, and registry entries will be removed.";
      label1.AutoSize = true;
      label1.Location = new Point(48, 160);
      label1.Name = "label1";
      label1.Size = new Size(61, 13);
      label1.TabIndex = 44;
      label1.Text = "Status Log:";
      cmdStart.Location = new Point(51, 113);
      cmdStart.Name = "cmdStart";
      cmdStart.Size = new Size(90, 33);
      cmdStart.TabIndex = 43;
      cmdStart.Text = "Uninstall";
      cmdStart.UseVisualStyleBackColor = true;
      cmdStart.Click += cmdStart_Click;
      txtStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      txtStatus.BackColor = SystemColors.ControlLightLight;
      txtStatus.Cursor = Cursors.Default;
      txtStatus.Location = new Point(51, 176);
      txtStatus.Multiline = true;
      txtStatus.Name = "txtStatus";
      txtStatus.ReadOnly = true;
      txtStatus.ScrollBars = ScrollBars.Vertical;
      txtStatus.Size = new Size(531, 124);
      txtStatus.TabIndex = 42;
      base.AutoScaleDimensions = new SizeF(6f, 13f);
      base.AutoScaleMode = AutoScaleMode.Font;
      base.Controls.Add(label2);
      base.Controls.Add(label1);
      base.Controls.Add(cmdStart);
      base.Controls.Add(txtStatus);
      base.Controls.Add(label5);
      base.Name = "ctrl_UninstallCleanup";
      base.Size = new Size(655, 337);
      base.ResumeLayout(false);
      base.PerformLayout();
    }

    private Label label5;
    private Label label2;
    private Label label1;
    private Button cmdStart;
    private TextBox txtStatus;
  }
}
