using WF.SDK.Common;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// The direction of scanning
    /// </summary>
    public enum DuplexDirection
    {
        /// <summary>
        /// Document is a simplex, so it isn't speced
        /// </summary>
        None = 0,

        /// <summary>
        /// Only Book and Tablet have display names; None has none.
        /// </summary>
        [DisplayName("book")] Book = 1,

        [DisplayName("tablet")] Tablet = 2,
    }
}
