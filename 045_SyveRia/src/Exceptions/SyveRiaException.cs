using System;

namespace SyveRia.Exceptions
{
    /// <summary>
    /// An exception that may be thrown by the router.
    /// </summary>
    public class SyveRiaException : ApplicationException
    {
        /// <inheritdoc/>
        public SyveRiaException() : base() { }
    }
}
