/*
 * Uninstall page that removes the install's folders, the extraction temp folder and its registry
 * record. Init runs once and lists the base folder. Clicking start disables both wizard buttons
 * and runs DeleteFiles, DeleteTemp and DeleteRegistry in that order. Next is re-enabled only if
 * all three return true; otherwise the user is asked to retry. Progress is appended to txtStatus
 * as each step runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZaltaVel.Setup
{
  public partial class ctrl_UninstallCleanup : UserControl, ISetupCtrl
  {
    private bool _nextEnabled;
    List<string> _foldersToRemove = new List<string>();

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
        return true;
      }
    }

    public bool BtnNextEnabled
    {
      get
      {
        // Reading this getter while enabled also calls WaitForNextClick, so each button-state
        // refresh after a successful cleanup repeats that call.
        if (_nextEnabled)
        {
          OsaSetupControl.WaitForNextClick(this);
          return true;
        }
        else
        {
          return false;
        }
      }
      set
      {
        _nextEnabled = value;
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
      // Starts false by default, and cmdStart_Click sets it false again before cleanup begins.
      get;
      private set;
    }

    public ctrl_UninstallCleanup()
    {
      InitializeComponent();
    }

    public bool BtnNextClicked()
    {
      return true;
    }

    public bool BtnBackClicked()
    {
      return true;
    }
    public void Init()
    {
			// The guard keeps a second Init from appending the folder list to txtStatus again.
			if (InitCalled)
			{
				return;
			}

			InitCalled = true;

			AppHelper.SetStatusText("Click Uninstall to remove the PrireNia Secure Cloud Fax OSA App.");
      txtStatus.AppendText("Folders and files will be removed from the following path:" + Environment.NewLine);
      txtStatus.AppendText(SetupInfo.BaseFolder + Environment.NewLine);
    }

    private void cmdStart_Click(object sender, EventArgs e)
    {
      BtnNextEnabled = false;
      BtnBackEnabled = false;
      AppHelper.UpdateButtonState();

      // All three steps run even if an earlier one fails, because each result is stored before the
      // check; a retry repeats all of them.
      bool files = DeleteFiles();
      bool temp = DeleteTemp();
      bool reg = DeleteRegistry();

      if (!files || !temp || !reg)
      {
        AppHelper.SetStatusText("Failed to delete.  Please click Uninstall again.");
      }
      else
      {
        BtnNextEnabled = true;
      }

      AppHelper.UpdateButtonState();
    }

    private bool DeleteFiles()
    {

      List<string> folders = new List<string>();
      // Common folders are always removed, and client and server folders are added by install
      // type. An install with both flags set removes all three groups, each resolved relative to
      // BaseFolder.
      folders.AddRange(SetupInfo.CommonFolders);

      if (SetupInfo.ClientInstall)
      {
        folders.AddRange(SetupInfo.ClientFolders);
      }

      if (SetupInfo.ServerInstall)
      {
        folders.AddRange(SetupInfo.ServerFolders);
      }

      foreach (string folder in folders)
      {
        try
        {
          var info = new System.IO.DirectoryInfo(System.IO.Path.Combine(SetupInfo.BaseFolder, folder));

          txtStatus.AppendText("Deleting: " + folder + Environment.NewLine);

          if (info.Exists)
          {
            // A recursive delete removes the folder with its contents; a missing folder is skipped
            // rather than treated as an error.
            info.Delete(true);
          }
        }
        catch
        {
          // The first failure ends the loop, so later folders stay in place until the user
          // retries.
          txtStatus.AppendText("***Error Deleting: " + folder + Environment.NewLine);
          return false;
        }
      }

      AppHelper.SetStatusText("Deletion of Application files is Complete!");
      return true;
    }

    private bool DeleteTemp()
    {
      try
      {
        txtStatus.AppendText("Deleting Temp Folder: " + SetupInfo.ExtractFolder + Environment.NewLine);

        var info = new System.IO.DirectoryInfo(SetupInfo.ExtractFolder);
        if (info.Exists)
        {
          info.Delete(true);
        }

        txtStatus.AppendText("Deleting Temp Folder Complete!" + Environment.NewLine);

        AppHelper.SetStatusText("Deleting Temp Folder Complete!");
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The entry is matched by BasePath against BaseFolder, ignoring case. With no match the list
    /// is written back unchanged. Errors in that update are passed on by the inner catch, so the
    /// outer catch reports them and returns false.
    /// </summary>
    private bool DeleteRegistry()
    {
      try
      {
        txtStatus.AppendText("Deleting Registry info." + Environment.NewLine);

        try
        {
          List<RegistryInstall> registry = RegistryHelper.GetAllRegistryInstalls();
          RegistryInstall install = registry.FirstOrDefault(i => i.BasePath.ToLower() == SetupInfo.BaseFolder.ToLower());
          registry.Remove(install);

          RegistryHelper.PutAllRegistryInstalls(registry);
        }
        catch 
        {
          throw;
        }

        txtStatus.AppendText("Deleting Registry entries complete!" + Environment.NewLine);

        AppHelper.SetStatusText("Deleting Registry entries Complete!");
      }
      catch (Exception ex)
      {
        AppHelper.SetStatusText("Deleting Registry entries Failed: " + ex.Message);
        return false;
      }

      return true;
    }
  }
}
