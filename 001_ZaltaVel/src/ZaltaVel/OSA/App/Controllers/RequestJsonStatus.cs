namespace ZaltaVel.OSA.App.Controllers
{
    /// <summary>
    /// Outcome of reading the MFP's HTTP message body as text.
    /// </summary>
    public enum RequestJsonStatus
    {
        /// <summary>Body was read; parse `MfpRequestJson` separately.</summary>
        Success,

        /// <summary>Stream could not be read (I/O error).</summary>
        ReadFailed,

        /// <summary>Body was empty or whitespace only.</summary>
        EmptyBody,

        /// <summary>JSON could not be converted to `MfpRequestJson`.</summary>
        ParseFailed,

        /// <summary>JSON was valid `null`.</summary>
        NullResult
    }
}
