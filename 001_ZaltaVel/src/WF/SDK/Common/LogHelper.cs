/*
 * Shared logging helpers: one decides whether a verbosity level passes the configured setting, the
 * other builds a new logger for a given LogType.
 */
using ZaltaVel.OSA.App;

namespace WF.SDK.Common
{
    public static class LogHelper {


		//---------------------
		//filter
		//---------------------
        public static bool CheckFilter(LogVerbocity verbocity) {
            // Passes when the level is at or below AppConfig.AdminConfig.LogVerbocity, so a higher
            // configured value lets more levels through.
            if (verbocity <= AppConfig.AdminConfig.LogVerbocity) {
                return true;
            }
            return false;
        }


		//------------------------
		//Logger
		//------------------------
        public static ILogger GetLogger(LogType type) {

            // Csv and File loggers share the same folder and file name, differing only in the last
            // argument; any unlisted type falls back to the console logger.
            switch(type) {
                case LogType.Console:
                    return new FCConsoleLogger();

                case LogType.Csv:
                    return new FCCsvLogger(AppConfig.FullLogPath, "OSA-Application.log", "CsvLog");

                case LogType.File:
                    return new FCFileLogger(AppConfig.FullLogPath, "OSA-Application.log", "FileLog");

                case LogType.Null:
                    return new FCNullLogger();

                case LogType.Trace:
                    return new FCTraceLogger();

                default:
                    return new FCConsoleLogger();
            }

        }

    }
}
