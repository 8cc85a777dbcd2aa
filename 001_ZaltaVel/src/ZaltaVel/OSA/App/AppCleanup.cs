/*
 * Periodically deletes old files from the app's temp folder. The static constructor arms a
 * one-shot timer, and each run re-arms it when finished, so runs never overlap and each starts an
 * hour after the last ends.
 */
using System;
using System.Threading;
using WF.SDK.Common;

namespace ZaltaVel.OSA.App
{
    public static class AppCleanup
    {
        public const string MODNAME = "AppCleanup";

        private static Timer _timer = null;                

        private static int _intervalMs = 60 * 60 * 1000; //every hour

        static AppCleanup()
        {
            TimerCallback tc = new TimerCallback(Execute);
            _timer = new Timer(tc);
            // A period of -1 disables repeating; Execute schedules each next run itself.
            _timer.Change(_intervalMs, -1);
        }

        /// <summary>
        /// Calling this only forces the static constructor to run, which starts the timer.
        /// </summary>
        public static void Init()
        {

        }

        private static void Execute(object x)
        {
            try
            {
                string msg = "Deleteing files older that " + AppConfig.AdminConfig.PurgeDelayMinutes.ToString() + " minutes from from " + AppConfig.FullTempPath;
                AppLog.WriteLine(msg, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);

                // With a 30-minute purge delay at 14:00, files older than 13:30 are deleted.
                FileHelper.DeleteOldFiles_Fast(AppConfig.FullTempPath, DateTime.Now.AddMinutes(-1 * AppConfig.AdminConfig.PurgeDelayMinutes), true);
            }
            catch (Exception ex)
            {
                AppLog.WriteLine(ex, MODNAME);
            }
            finally { _timer.Change(_intervalMs, -1); }
        }
    }
}
