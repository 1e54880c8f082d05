// The exception type that the models hand to IErrorHandler.
using System;

namespace RenroTo.Utils
{
    public class PException : Exception
    {
        public PException(string message) : base(message) { }
    }
}
