/*
 * Wizard page that shows the brand's terms and conditions and keeps Next disabled until the
 * acceptance box is ticked. The page is skipped entirely when the brand has no terms.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	public partial class ctrl_TermsAndService : UserControl, ISetupCtrl
	{
		private bool _initCalled;

		public bool InitCalled
		{
			get
			{
				return _initCalled;
			}
		}

		public bool CanLoad
		{
			get
			{
				return Brand.Instance.HasTermsAndConditions;
			}
		}

		public bool BtnNextVisible
		{
			get
			{
				return true;
			}
		}

		public bool BtnNextEnabled
		{
			get
			{
				// Ticking or unticking chkAccept calls UpdateButtonState, which reads this
				// property again; a true result also hands the page to
				// OsaSetupControl.WaitForNextClick.
				if (chkAccept.Checked)
				{
					OsaSetupControl.WaitForNextClick(this);
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public bool BtnBackVisible
		{
			get
			{
				return true;
			}
		}

		public bool BtnBackEnabled
		{
			get
			{
				return true;
			}
		}

		public ctrl_TermsAndService()
		{
			InitializeComponent();
		}

		public void Init()
		{
			AppHelper.SetStatusText("Please acknowledge and accept the Terms and Conditions.");
			if (_initCalled)
			{
				return;
			}
			_initCalled = true;

			if (!Brand.Instance.HasTermsAndConditions)
			{
				return;
			}

			// The terms load as RTF once per instance. Data that fails to load leaves the box
			// empty rather than stopping the wizard.
			try
			{
				rtbTerms.Rtf = Brand.Instance.TermsAndConditions.Data;
			}
			catch 
			{
				//do nothing.
			}
			
		}

		public bool BtnNextClicked()
		{
			return true;
		}

		public bool BtnBackClicked()
		{
			return true;
		}

		private void chkAccept_CheckedChanged(object sender, EventArgs e)
		{
			AppHelper.UpdateButtonState();
		}
	}
}
