using System;
using System.Linq;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// An enum used to determine whether or not to show a contact in the resulting contact list
    /// </summary>
    [Flags]
    public enum ContactVisibilityOptions
    {
        /// <summary>
        /// Don't show this contact
        /// </summary>
        None = 0,

        /// <summary>
        /// Contact is from a product code.  Do not use without the '&' comparator
        /// </summary>
        Product = (1 << 0),

        /// <summary>
        /// Contact is from a user id.  Do not use without the '&' comparator
        /// </summary>
        User = (1 << 1),

        /// <summary>
        /// Contact is from an account id.  Do not use without the '&' comparator
        /// </summary>
        Account = (1 << 2)
    }
}
