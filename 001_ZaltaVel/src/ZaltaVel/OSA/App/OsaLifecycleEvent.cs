/*
 * String constants that name lifecycle events; each value matches its own identifier, so the text
 * in the log is exactly the constant's name and can be searched for directly.
 */
namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// Event names written to the OSA job lifecycle log
    /// </summary>
    public static class OsaLifecycleEvent
    {
        public const string CREATED = "CREATED";
        public const string REUSED = "REUSED";
        public const string RECEIVED = "RECEIVED";
        public const string ACCEPTED = "ACCEPTED";
        public const string REJECTED = "REJECTED";
        public const string SETTINGS_SENT = "SETTINGS_SENT";
        public const string MFP_JOB_LINKED = "MFP_JOB_LINKED";
        public const string STARTED = "STARTED";
        public const string SAVED = "SAVED";
        public const string SUBMIT_STARTED = "SUBMIT_STARTED";
        public const string SUBMIT_COMPLETED = "SUBMIT_COMPLETED";
        public const string SUBMIT_FAILED = "SUBMIT_FAILED";
        public const string STATUS_CHANGED = "STATUS_CHANGED";
        public const string CALL = "CALL";
        public const string CALL_SUMMARY = "CALL_SUMMARY";
        public const string FILE_TRANSFERRED = "FILE_TRANSFERRED";
        public const string RAW_BODY = "RAW_BODY";
        /// <summary>
        /// Written with phase STATUS and error code JOB_NOT_FOUND when a status poll finds no
        /// session, or finds the session without the requested job.
        /// </summary>
        public const string MISSING = "MISSING";
    }
}
