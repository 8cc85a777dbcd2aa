/*
 * Describes one installable dependency for a platform: its installer file name, a command-line
 * argument template, and registry keys whose presence means it is already installed. Args puts a
 * log path into the template when UseLog is set, and IsInstalled runs CheckInstall again on each
 * read, falling back to RanInstall when no registry keys were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaltaVel.Setup
{
  public class DependencyPlatform
  {
    public Platform Platform;

    public List<string> RegistryKeys;

    public string FileName;

    private string _args;

    public bool RanInstall = false;

    public bool UseLog
    {
      get;
    }

    public string Args
    {
      get
      {
        if (UseLog)
        {
          // The template's {0} placeholder receives LogFolder combined with FileName plus ".log",
          // so FileName "dep" yields a log file named "dep.log".
          return string.Format(_args, System.IO.Path.Combine(SetupInfo.LogFolder, FileName + ".log"));
        }
        else
        {
          return _args;
        }
      }
    }

    public bool IsInstalled
    {
      get
      {
        return CheckInstall();
      }
    }

    public DependencyPlatform(Platform platform, string fileName, string args, bool useLog, params string[] registryKeys)
    {
      Platform = platform;

      RegistryKeys = registryKeys.ToList();

      _args = args;

      FileName = fileName;

      UseLog = useLog;
    }

		public bool CheckInstall()
		{
			bool install = false;

			if (RegistryKeys.Count == 0)
			{
				return RanInstall;
			}

			//look at the registry
			foreach (string key in RegistryKeys)
			{
				// Finding any one key counts as installed; an exception while checking a key is
				// swallowed, so that key just counts as absent.
				try
				{
					if (RegistryHelper.RegPathExists(key))
					{
						install = true;
					}
				}
				catch (Exception)
				{
				}
			}

			return install;
		}

    public override string ToString()
    {
      return string.Join(", ", Platform.ToString(), IsInstalled);
    }
  }
}
