/*
 * Shows the wizard's opening page with the brand name in its title. It always allows moving
 * forward and never back, and both click handlers accept the click without any checks.
 */
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	/// <summary>
	/// The first step of every wizard: it names the brand and offers only Next.
	/// </summary>
	public partial class ctrl_Welcome : UserControl, ISetupCtrl
	{
		public ctrl_Welcome()
		{
			InitializeComponent();
			// Brand.Instance.Name is read once here, so the title stays as it was at construction.
			lblTitle.Text = "Welcome to the " + Brand.Instance.Name + " Secure Cloud Fax OSA App Setup";
		}

		public void Init()
		{
			AppHelper.SetStatusText("Status: Click Next to continue.");
			InitCalled = true;
		}

		public bool InitCalled { get; private set; }
		public bool CanLoad { get { return true; } }
		public bool BtnNextVisible { get { return true; } }
		public bool BtnNextEnabled { get { return true; } }
		public bool BtnBackVisible { get { return false; } }
		public bool BtnBackEnabled { get { return false; } }

		public bool BtnNextClicked()
		{
			return true;
		}

		public bool BtnBackClicked()
		{
			return true;
		}
	}
}
