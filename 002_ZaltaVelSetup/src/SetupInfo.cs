/*
 * Holds the installer's settings as static fields and properties that the wizard pages read and
 * write, starting from defaults for a service-only install under C:\CFT-OSA. The static
 * constructor fills NodeName from the host name. SetSetupInfo overwrites the folders, install
 * kind, node, service name and existing version from a CftInstall record. The service lookups use
 * the stored service name, so WindowsServiceName must be set before WindowsService or
 * WindowsServiceStatus give a useful answer. InstallerVersion is read once from the running
 * assembly and then cached.
 */
using ZaltaVel.OsaApp.Internal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Xml.Serialization;

namespace ZaltaVel.Setup
{
   public static class SetupInfo
   {
      public const string CFT_SERVICE_BASE_NAME = "PrireNia Secure Cloud Fax OSA App";

      /// <summary>
      /// Defaults to a service-only install. The database type page reads ServerInstall to decide
      /// whether the new SQL option is shown.
      /// </summary>
      public static bool ClientInstall = false;
      public static bool ServerInstall = true;

      public static string BaseFolder = @"C:\CFT-OSA";
      public static string LogFolder = @"C:\CFT-OSA\Log";
      public static string WorkingFolder = @"C:\CFT-OSA\Temp";
      /// <summary>
      /// DependencyFolder indexes CommonFolders[0], so emptying this list makes that property throw
      /// ArgumentOutOfRangeException.
      /// </summary>
      public static List<string> Folders = new List<string> { "Service" };
      public static List<string> CommonFolders = new List<string> { "Dependencies" };
      public static List<string> ClientFolders = new List<string> { };
      public static List<string> ServerFolders = new List<string> { "Service" };

      public static int Port = 5000;
      public static string NodeName = "";

      /// <summary>
      /// The database type page sets DbInstallType and DalType together, and SetSetupInfo derives
      /// DbInstallType from DalType.
      /// </summary>
      public static DbInstallType DbInstallType = DbInstallType.None;
      public static string DalType = "SQL";
      public static string File_Db = @"C:\CFT\Db";

      public static bool Sql_TrustedConnection = true;
      public static bool Sql_PersistSecurity = true;
      public static string Sql_User = "";
      public static string Sql_Pass = "";
      public static string Sql_ServerName = "";
      public static string Sql_DatabaseName = "";

      /// <summary>
      /// If the host name lookup throws, the exception is swallowed and NodeName keeps its empty
      /// default.
      /// </summary>
      static SetupInfo()
      {
         try
         {
            NodeName = Dns.GetHostName();
         }
         catch { }
      }

      /// <summary>
      /// Recomputed on every read, so it follows later changes to BaseFolder, for example
      /// C:\CFT-OSA gives C:\CFT-OSA\_Extract.
      /// </summary>
      public static string ExtractFolder
      {
         get { return Path.Combine(BaseFolder, "_Extract"); }
      }

      public static string DependencyFolder
      {
         // With the defaults this gives C:\CFT-OSA\_Extract\Dependencies.
         get
         {
            return Path.Combine(SetupInfo.ExtractFolder, CommonFolders[0]);
         }
      }

      public static string WindowsServiceName
      {
         get
         {
            return _winServiceName;
         }
         set
         {
            _winServiceName = value;
         }
      }

      /// <summary>
      /// Looks the service up by _winServiceName on each read, and gives null if the lookup throws.
      /// </summary>
      public static ServiceController WindowsService
      {
         get
         {
            ServiceController controller = null;
            try
            {
               controller = SvcHelper.FindService(_winServiceName, "", true);
            }
            catch { controller = null; }

            return controller;
         }
      }

      /// <summary>
      /// The controller is disposed once its status has been read, and any exception, including one
      /// from the lookup, is reported as NonInstalled.
      /// </summary>
      public static CftServiceStatus WindowsServiceStatus
      {
         get
         {
            try
            {
               using (ServiceController controller = WindowsService)
               {
                  return SvcHelper.GetStatus(controller);
               }
            }
            catch { return CftServiceStatus.NonInstalled; }
         }
      }

      public static string ConnStr = "";

      public static string CryptConnStr = "";

      public static WizardType WizardType
      {
         get;
         set;
      } = WizardType.Install;

      static string _winServiceName = "";


      public static RegistryInstall ToRegistryInstall()
      {
         return new RegistryInstall()
         {

         };
      }

      /// <summary>
      /// Copies the install record into the shared settings. DbInstallType is chosen from the
      /// DalType already stored, not from the record: "File" gives File, and any other value gives
      /// Sql_Existing.
      /// </summary>
      public static void SetSetupInfo(CftInstall install)
      {
         BaseFolder = install.BasePath;
         LogFolder = install.LogFolder;
         WorkingFolder = install.WorkingFolder;       

         ClientInstall = install.HasGui;
         ServerInstall = install.HasService;
         NodeName = install.NodeName;

         if (DalType == "File")
         {
            DbInstallType = DbInstallType.File;
         }
         else
         {
            DbInstallType = DbInstallType.Sql_Existing;
         }
      
         WindowsServiceName = install.ServiceName;
         // Prefers the service version and falls back to the client version when the service
         // version is null.
         ExistingVersion = (install.ServiceVersion == null) ? install.ClientVersion : install.ServiceVersion;
      }

      public static CftVersion ExistingVersion = null;
      static CftVersion _installerVersion = null;
      /// <summary>
      /// Built from the executing assembly's version on the first read and reused afterwards.
      /// </summary>
      public static CftVersion InstallerVersion
      {
         get
         {
            if (_installerVersion == null)
               _installerVersion = new CftVersion( Assembly.GetExecutingAssembly().GetName().Version);

            return _installerVersion;
         }
      }
   }
}
