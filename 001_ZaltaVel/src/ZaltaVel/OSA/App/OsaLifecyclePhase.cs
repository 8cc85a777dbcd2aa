namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// Phase names written to the OSA job lifecycle log
    /// </summary>
    public static class OsaLifecyclePhase
    {
        /// <summary>
        /// Logged verbatim; StatusController uses STATUS for status polls.
        /// </summary>
        public const string JOB = "JOB";
        public const string PARAMS = "PARAMS";
        public const string SCAN = "SCAN";
        public const string UPLOAD = "UPLOAD";
        public const string API = "API";
        public const string CANCEL = "CANCEL";
        public const string STATUS = "STATUS";
    }
}
