using WF.SDK.Common;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// Scanning options for 2-sided documents
    /// </summary>
    public enum DuplexMode
    {
        /// <summary>
        /// Couldn't read Setting Data
        /// </summary>
        None = 0,

        /// <summary>
        /// One sided document
        /// </summary>
        [DisplayName("simplex")] Simplex = 1,

        /// <summary>
        /// Duplex (2 sided) document
        /// </summary>
        [DisplayName("duplex")] Duplex = 2,
    }
}
