/*
 * Holds the text settings for one MFP scan job. Resolution and color mode start at "300" and
 * "grayscale". The SetDuplex overloads turn duplex enum values into their display-name text before
 * storing them.
 */
using WF.SDK.Common;

namespace ZaltaVel.OSA.App
{
    public class MfpJobSettings
    {
        /// <summary>
        /// Scan resolution, e.g. “300”.
        /// </summary>
        public string Resolution = "300";

        /// <summary>
        /// Color mode, e.g. “grayscale”.
        /// </summary>
        public string ColorMode = "grayscale";

        public string UploadFileName;
        public string EventUrl;
        public string FileUploadUrl;
        public string FileFormat;
        public string Protocol;

        public string DuplexMode;
        public string DuplexDirection;

        public void SetDuplex(DuplexDirection direction)
        {
            this.DuplexDirection = direction.ToDisplayName();
        }
        public void SetDuplex(DuplexMode mode)
        {
            this.DuplexMode = mode.ToDisplayName();
        }
        /// <summary>
        /// Each overload changes only the fields it is given. Setting the mode alone keeps any
        /// direction set earlier, and setting the direction alone keeps the earlier mode.
        /// </summary>
        public void SetDuplex(DuplexMode mode, DuplexDirection direction)
        {
            this.DuplexMode = mode.ToDisplayName();
            this.DuplexDirection = direction.ToDisplayName();
        }
    }
}
