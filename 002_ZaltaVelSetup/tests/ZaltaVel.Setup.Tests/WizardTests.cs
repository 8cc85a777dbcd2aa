using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
		public void SelectInstallFolder_TypedBaseFolder_NeedsLogAndTempFoldersBeforeNext()
		{
			var basePath = TestFolders.NewTempFolder();
			using (new frmMain())
			using (var step = new ctrl_SelectInstallFolder())
			{
				step.Init();
				Field<TextBox>(step, "txtNodeName").Text = "node1";
				Field<TextBox>(step, "txtBaseFolder").Text = basePath;
				Assert.False(step.BtnNextEnabled); // typed in, so no Log and Temp folders proposed

				Field<TextBox>(step, "txtLogFolder").Text = Path.Combine(basePath, "Log");
				Field<TextBox>(step, "txtWorkingFolder").Text = Path.Combine(basePath, "Temp");
				Assert.True(step.BtnNextEnabled);
				Assert.True(step.BtnNextClicked());
				Assert.True(Directory.Exists(Path.Combine(basePath, "Temp")));
			}
		}

		[Fact]
		public void DeployFiles_AFailedDestinationCheck_LeavesNextOffAndStartOn()
		{
			var basePath = TestFolders.NewTempFolder();
			File.WriteAllText(Path.Combine(basePath, "Service"), "a file where the Service folder goes");
			SetupInfo.BaseFolder = basePath;
			SetupInfo.ServerInstall = true;
			SetupInfo.WizardType = WizardType.Install;
			using (new frmMain())
			using (var step = new ctrl_DeployFiles())
			{
				typeof(ctrl_DeployFiles).GetMethod("cmdStart_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(step, new object[] { null, EventArgs.Empty });
				var until = DateTime.UtcNow.AddSeconds(120);
				while (Field<BackgroundWorker>(step, "bkworker").IsBusy && DateTime.UtcNow < until) Application.DoEvents();

				Assert.Contains("Check directory failed: ", Field<TextBox>(step, "txtStatus").Text);
				Assert.False(step.BtnNextEnabled);
				Assert.True(Field<Button>(step, "cmdStart").Enabled);
			}
		}

		private static T Field<T>(object owner, string name) =>
			(T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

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
