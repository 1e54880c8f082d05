using System;

namespace BelviLix.Plugins
{
    /// <summary>An error of the plug-in code, as the Connect code (031) raises it.</summary>
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message) : base(message)
        {
        }
    }
}
