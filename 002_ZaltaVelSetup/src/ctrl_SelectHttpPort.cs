/*
 * Wizard page for the HTTP port: Init copies SetupInfo.Port into the text box, BtnNextEnabled
 * accepts only an integer from 1 to 65535, and BtnNextClicked writes the parsed value back to
 * SetupInfo.Port. Every edit refreshes the wizard buttons.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	public partial class ctrl_SelectHttpPort : UserControl, ISetupCtrl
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
				return true;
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
				try
				{
					// int.Parse throws on empty or non-numeric text such as "" or "80a", and the
					// catch turns that into false; "0" or "70000" parse but fail the range check.
					int valPort = int.Parse(txtPort.Text);
					if (valPort > 0 && valPort <= 65535)
					{
						return true;
					}
				}
				catch
				{
					return false;
				}
				return false;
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

		public ctrl_SelectHttpPort()
		{
			InitializeComponent();
		}

		public void Init()
		{
			AppHelper.SetStatusText("Status: Enter the desired HTTP Port.");

			txtPort.Text = SetupInfo.Port.ToString();
		}

		public bool BtnNextClicked()
		{
			try
			{
				if (BtnNextEnabled)
				{
					SetupInfo.Port = int.Parse(txtPort.Text);
					return true;
				}
				else
				{
					AppHelper.SetStatusText("Status:  There is an error.  Please check that your entry is valid.");
					return false;
				}
			}
			catch 
			{
				AppHelper.SetStatusText("Status:  There is an error.  Please check that your entry is valid.");
				return false;
			}
		}

		public bool BtnBackClicked()
		{
			return true;
		}

		private void txtPort_TextChanged(object sender, EventArgs e)
		{
			AppHelper.UpdateButtonState();
		}

		private void txtPort_Leave(object sender, EventArgs e)
		{
			// Leaving the box while the port is valid hands control to WaitForNextClick.
			if (BtnNextEnabled)
			{
				OsaSetupControl.WaitForNextClick(this);
			}
		}
	}
}
