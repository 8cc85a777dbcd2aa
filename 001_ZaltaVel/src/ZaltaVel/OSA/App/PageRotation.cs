namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// Image rotation options
    /// </summary>
    public enum PageRotation
    {
        /// <summary>
        /// Don't rotate
        /// </summary>
        None = 0,

        /// <summary>
        /// Rotate 90 degrees
        /// </summary>
        Rotate_90 = 1
    }
}
