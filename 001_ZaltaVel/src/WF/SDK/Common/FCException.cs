/*
 * An Exception type offering only message and inner-exception constructors.
 */
using System;

namespace WF.SDK.Common
{
    public class FCException : Exception
    {
        public FCException(string message) : base(message) { }

        public FCException(string message, Exception innerException) : base(message, innerException) { }
    }
}
