namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// Result names written to the OSA job lifecycle log
    /// </summary>
    public static class OsaLifecycleResult
    {
        /// <summary>
        /// Logged verbatim; renaming a value changes log output.
        /// </summary>
        public const string OK = "OK";
        public const string FAIL = "FAIL";
        public const string REJECT = "REJECT";
    }
}
