/*
 * Wizard page that lets the user start the configured Windows service or skip that step. The page
 * loads only when a service is configured and reported as stopped or stop-pending. cmdStart acts
 * as a two-state button: its text, "Start Service" or "Verify", picks the action for the next
 * click. Next becomes enabled once the service is running or not installed, or once the user has
 * skipped. Init runs its service checks once per instance but resets the status text on every
 * visit.
 */
using System;
using System.ServiceProcess;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
	public partial class ctrl_ServiceControl_Start : UserControl, ISetupCtrl
	{
		/// <summary>
		/// Only cmdSkip sets this. Once it is true, Next stays enabled whatever the service status.
		/// </summary>
		private bool skip = false;

		public bool InitCalled { get; private set; }

		public bool CanLoad
		{
			get
			{
				return SetupInfo.WindowsService != null &&
					(SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.Stopped || SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.StopPending);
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
				// Reading this property also calls OsaSetupControl.WaitForNextClick whenever it
				// returns true, so each button-state refresh can repeat that call.
				if (skip || SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.NonInstalled || SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.Running)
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

		public ctrl_ServiceControl_Start()
		{
			InitializeComponent();
		}

		public void Init()
		{
			AppHelper.SetStatusText("Status: Ready to Start the service.");

			if (InitCalled)
			{
				return;
			}

			InitCalled = true;

			// A failed Refresh is ignored; the GetStatus checks below still decide what the page
			// shows.
			try
			{
				SetupInfo.WindowsService.Refresh();
			}
			catch
			{
				//no worries we catch this below
			}

			// In both the not-installed and the already-running case there is nothing to start, so
			// the button switches to Verify; Next is already enabled through BtnNextEnabled.
			if (SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.NonInstalled)
			{
				AppHelper.SetStatusText("Status: It appears that the service is not installed.  Click Next to continue.");
				this.cmdStart.Text = "Verify";
			}

			if (SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.Running)
			{
				AppHelper.SetStatusText("Status: It appears that the service is already running.  Click Next to continue.");
				this.cmdStart.Text = "Verify";
			}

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

		private void cmdStart_Click(object sender, EventArgs e)
		{
			if (SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.NonInstalled)
			{
				AppHelper.SetStatusText("Status: Click Next to continue.");
				AppHelper.UpdateButtonState();
				OsaSetupControl.WaitForNextClick(this);
				this.cmdStart.Text = "Verify";
				return;
			}

			// The button text holds the state. After a Start call it becomes Verify, and Verify
			// switches back to Start Service only when the service is found Stopped.
			if (cmdStart.Text == "Start Service")
			{
				Cursor previousCursor = Cursor;
				try
				{
					// The previous cursor is restored in finally, so a failed start does not leave
					// the wait cursor showing.
					Cursor = Cursors.WaitCursor;
					AppHelper.SetStatusText("Status: Starting service.");
					SetupInfo.WindowsService.Start();
					this.cmdStart.Text = "Verify";
				}
				catch
				{
					AppHelper.SetStatusText("Status: The service failed to start.");
					MessageBox.Show("The service failed to start. Here are some troubleshooting steps: " + Environment.NewLine +
					"  - Make sure the Service user is an administrator." + Environment.NewLine +
					"  - Make sure the Service user has read/write/execute permissions on all the installed files and folders.",
					"Error starting service", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					Cursor = previousCursor;
				}
			}
			else if (cmdStart.Text == "Verify")
			{
				//check the service
				SetupInfo.WindowsService.Refresh();

				// StopPending only updates the message. Any other status leaves the message
				// unchanged, and only the button refresh below runs.
				if (SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.Stopped)
				{
					//reset the button
					AppHelper.SetStatusText("Status: The service has stopped.  Click Start Service to start the service.");
					this.cmdStart.Text = "Start Service";
				}
				else if (SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.Running)
				{
					AppHelper.SetStatusText("Status: The service is running.  Click Next to continue.");
					OsaSetupControl.WaitForNextClick(this);
				}
				else if (SvcHelper.GetStatus(SetupInfo.WindowsService) == CftServiceStatus.StopPending)
				{
					AppHelper.SetStatusText("Status: The service is stopping.  Click Verify to check again.");
				}

				AppHelper.UpdateButtonState();
			}
		}

		/// <summary>
		/// Skipping does not touch the service. It only sets the flag that BtnNextEnabled checks
		/// first.
		/// </summary>
		private void cmdSkip_Click(object sender, EventArgs e)
		{
			skip = true;
			AppHelper.UpdateButtonState();
			OsaSetupControl.WaitForNextClick(this);
			AppHelper.SetStatusText("Status: Click Next to continue.");
		}
	}
}
