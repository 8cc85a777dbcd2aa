using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ZaltaVel.Setup.Tests
{
	/// <summary>
	/// These build the main form and every step, so they need a display (xvfb-run).
	/// </summary>
	public class WizardTests
	{
		[Theory]
		[InlineData(WizardType.Install, "ctrl_SelectInstallFolder ctrl_SelectHttpPort ctrl_DeployFiles ctrl_Install_Redistributables ctrl_ServiceInstall ctrl_ServiceControl_Start ctrl_End_Install")]
		[InlineData(WizardType.Update, "ctrl_SelectExistingInstall ctrl_ServiceControl_Stop ctrl_DeployFiles ctrl_Install_Redistributables ctrl_ServiceControl_Start ctrl_End_Install")]
		[InlineData(WizardType.UnInstall, "ctrl_SelectExistingInstall ctrl_ServiceControl_Stop ctrl_ServiceUnInstall ctrl_UninstallCleanup ctrl_End_UnInstall")]
		public void LoadWizard_ListsTheSharedStepsThenTheWizardsOwnThenTheFatalStep(WizardType type, string ownSteps)
		{
			using (var form = new frmMain())
			{
				AppHelper.LoadWizard(type);

				Assert.IsType<ctrl_Welcome>(form.CurrentControl);
				var expected = "ctrl_Welcome ctrl_TermsAndService ctrl_Discovery ctrl_WizardTypeSelect " + ownSteps + " ctrl_End_FatalError";
				Assert.Equal(expected, string.Join(" ", AppHelper.SetupControls.Select(i => i.GetType().Name)));
			}
		}

		[Theory]
		[InlineData(false, typeof(ctrl_Install_Redistributables))]
		[InlineData(true, typeof(ctrl_ServiceInstall))]
		public void LoadNextControl_SkipsStepsThatCannotLoad(bool runtimesInstalled, Type expected)
		{
			using (var form = new frmMain())
			{
				var redistributables = AppHelper.SetupControls.OfType<ctrl_Install_Redistributables>().Single();
				redistributables._redistributables.SelectMany(i => i.Platforms).ToList().ForEach(i => i.RanInstall = runtimesInstalled);
				form.CurrentControl = AppHelper.SetupControls.OfType<ctrl_DeployFiles>().Single();

				AppHelper.LoadNextControl();

				Assert.IsType(expected, form.CurrentControl);
			}
		}

		[Fact]
		public void RuntimeInstallers_GetTheirLogFileInTheLogFolder()
		{
			SetupInfo.LogFolder = Path.Combine(TestFolders.NewTempFolder(), "Log");
			using (var step = new ctrl_Install_Redistributables())
			{
				var args = step._redistributables.SelectMany(i => i.Platforms).Select(i => i.Args);

				Assert.Equal(new[]
				{
					"/install /quiet /norestart /log \"" + Path.Combine(SetupInfo.LogFolder, "dotnet-runtime-5.0.17-win-x64.exe.log") + "\"",
					"/install /quiet /norestart /log \"" + Path.Combine(SetupInfo.LogFolder, "dotnet-runtime-5.0.17-win-x86.exe.log") + "\"",
				}, args);
			}
		}
	}
}
