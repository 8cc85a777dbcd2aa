using System.Dynamic;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// A structure to hold that, well..., password information about this device
    /// </summary>
    public struct AdminPassword
    {
        /// <summary>
        /// The password, jumbled
        /// </summary>
        public string Jumbled;

        /// <summary>
        /// The password, clear.  Randomly generated before being jumbled
        /// </summary>
        public string Clear;
    }
}
