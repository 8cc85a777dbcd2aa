using System;
using System.IO;
using System.Linq;

namespace ZaltaVel.Setup
{
    public partial class ctrl_End_FatalError
    {
        /// <summary>
        /// Nothing backs up what an update overwrites, and BaseFolder holds a live install, so only
        /// the extract folder is removed and a service that this run stopped is started again.
        /// </summary>
        private void RevertUpgrade()
        {
            if (Directory.Exists(SetupInfo.ExtractFolder))
            {
                txtStatus.AppendText(Environment.NewLine + "Deleting " + SetupInfo.ExtractFolder);
                Directory.Delete(SetupInfo.ExtractFolder, true);
            }
            RestartStoppedService();
            txtStatus.AppendText(Environment.NewLine + "The updated files cannot be restored: no backup was made.");
        }

        /// <summary>
        /// Removed files and a deleted service cannot be brought back; a service that this run
        /// stopped and that is still installed is started again.
        /// </summary>
        private void RevertUnInstall()
        {
            RestartStoppedService();
            txtStatus.AppendText(Environment.NewLine + "Removed files and services cannot be restored.");
        }

        /// <summary>
        /// The stop step loads only for a running service, so a visited stop step means this run
        /// stopped it.
        /// </summary>
        private void RestartStoppedService()
        {
            var stopStep = AppHelper.SetupControls.OfType<ctrl_ServiceControl_Stop>().FirstOrDefault();
            if (stopStep == null || !stopStep.InitCalled)
            {
                txtStatus.AppendText(Environment.NewLine + "No service was stopped by this run.");
                return;
            }

            using (var service = SetupInfo.WindowsService)
            {
                if (service == null || SvcHelper.GetStatus(service) != CftServiceStatus.Stopped)
                {
                    txtStatus.AppendText(Environment.NewLine + "The service " + SetupInfo.WindowsServiceName + " is not stopped; it was not started.");
                    return;
                }
                txtStatus.AppendText(Environment.NewLine + "Starting service " + service.ServiceName);
                service.Start();
            }
        }
    }
}
