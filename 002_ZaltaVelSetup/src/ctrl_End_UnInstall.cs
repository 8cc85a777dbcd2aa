/*
 * Final wizard page shown after an uninstall. Next and Back are hidden and disabled, so the only
 * way on is the Finish button, which exits the application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	public partial class ctrl_End_UnInstall : UserControl, ISetupCtrl
	{
		public bool InitCalled { get; private set; }

		public bool CanLoad
		{
			get
			{
				return true;
			}
		}

		public bool BtnNextVisible
		{
			get
			{
				return false;
			}
		}

		public bool BtnNextEnabled
		{
			get
			{
				return false;
			}
		}

		public bool BtnBackVisible
		{
			get
			{
				return false;
			}
		}

		public bool BtnBackEnabled
		{
			get
			{
				return false;
			}
		}

		public ctrl_End_UnInstall()
		{
			InitializeComponent();
		}

		public void Init()
		{
			// This guard makes the status text and button refresh run once per control instance,
			// even if the wizard shows this page again.
			if (InitCalled)
			{
				return;
			}

			InitCalled = true;

			AppHelper.SetStatusText("Status:  UnInstall Complete.");
			// The host's buttons are refreshed so they pick up this page's hidden Next and Back.
			AppHelper.UpdateButtonState();
		}

		public bool BtnNextClicked()
		{
			return true;
		}

		public bool BtnBackClicked()
		{
			return true;
		}

		private void cmdFinish_Click(object sender, EventArgs e)
		{
			Application.Exit();
		}

		private void WriteRegistry()
		{
			try
			{
				List<RegistryInstall> registry = RegistryHelper.GetAllRegistryInstalls();
				RegistryInstall install = registry.FirstOrDefault(i => i.BasePath.ToLower() == SetupInfo.BaseFolder.ToLower());
				registry.Remove(install);

				RegistryHelper.PutAllRegistryInstalls(registry);
			}
			catch(Exception)
			{
			}
		}
	}
}
