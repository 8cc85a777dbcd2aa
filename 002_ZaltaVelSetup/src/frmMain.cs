using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	/// <summary>
	/// The wizard window: the brand at the top, the current step in the middle, the status line and
	/// the Back and Next buttons at the bottom. AppHelper decides which step comes next.
	/// </summary>
	public partial class frmMain : Form
	{
		private ISetupCtrl _currentControl;
		private bool _updatingButtons;

		public frmMain()
		{
			InitializeComponent();

			Text = (Brand.Instance.Name + " Secure Cloud Fax OSA App Setup").Trim();
			lblBrand.Text = Brand.Instance.Name;
			picLogo.Image = Brand.Instance.Logo;
			if (Brand.Instance.Icon != null)
			{
				Icon = Brand.Instance.Icon;
			}

			AppHelper.Init(this);
			AppHelper.LoadControl(AppHelper.StartupControl);
		}

		/// <summary>
		/// Setting a step swaps it into the content panel, so its Parent and ParentForm are set.
		/// The step that leaves is kept for later visits, not disposed.
		/// </summary>
		public ISetupCtrl CurrentControl
		{
			get { return _currentControl; }
			set
			{
				pnlContent.SuspendLayout();
				pnlContent.Controls.Clear();
				_currentControl = value;
				var control = value as Control;
				if (control != null)
				{
					control.Location = new Point(0, 0);
					pnlContent.Controls.Add(control);
				}
				pnlContent.ResumeLayout();
			}
		}

		/// <summary>
		/// Copies the current step's button state onto Back and Next. The getters may set status
		/// text or highlight Next, and one that throws leaves its button off with the error shown.
		/// </summary>
		public void UpdateButtonState()
		{
			if (_currentControl == null || _updatingButtons)
			{
				return;
			}
			_updatingButtons = true;
			try
			{
				SetNextHighlight(false);
				btnNext.Visible = ReadButtonState(() => _currentControl.BtnNextVisible);
				btnNext.Enabled = ReadButtonState(() => _currentControl.BtnNextEnabled);
				btnBack.Visible = ReadButtonState(() => _currentControl.BtnBackVisible);
				btnBack.Enabled = ReadButtonState(() => _currentControl.BtnBackEnabled);
			}
			finally
			{
				_updatingButtons = false;
			}
		}

		public void SetStatusText(string text, Color? foreColor, Color? backColor)
		{
			lblStatus.Text = text;
			lblStatus.ForeColor = foreColor ?? SystemColors.ControlText;
			lblStatus.BackColor = backColor ?? SystemColors.Control;
		}

		public void HighlightNextButton()
		{
			SetNextHighlight(true);
		}

		private void SetNextHighlight(bool highlight)
		{
			btnNext.BackColor = highlight ? SystemColors.Highlight : SystemColors.Control;
			btnNext.ForeColor = highlight ? SystemColors.HighlightText : SystemColors.ControlText;
		}

		private bool ReadButtonState(Func<bool> getter)
		{
			try
			{
				return getter();
			}
			catch (Exception ex)
			{
				SetStatusText(ex.Message, Color.Red, null);
				return false;
			}
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			if (CurrentControl.BtnNextClicked())
			{
				AppHelper.LoadNextControl();
			}
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			if (CurrentControl.BtnBackClicked())
			{
				AppHelper.LoadPrevControl();
			}
		}
	}
}
