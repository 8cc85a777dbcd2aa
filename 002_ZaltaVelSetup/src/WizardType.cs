/*
 * Names the three modes a setup wizard runs in: install, update and uninstall, numbered 0, 1 and
 * 2.
 */
using System.Windows.Forms;
using System.DirectoryServices.AccountManagement;
using System.Net.NetworkInformation;
using ZaltaVel.Setup;
using System.Management;
using System.ServiceProcess;

namespace ZaltaVel.Setup
{
    public enum WizardType: int
    {
        Install,
        Update,
        UnInstall
    };
}
