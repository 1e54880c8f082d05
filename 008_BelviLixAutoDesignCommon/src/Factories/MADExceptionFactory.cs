using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;

namespace BelviLix.AutoDesign.Common.Factories
{
    public class MADExceptionFactory :IMADExceptionFactory
    {
        /// <summary>
        /// Reorders the arguments for the MADException constructor, which takes the level after the
        /// two messages.
        /// </summary>
        public MADException Create(ErrorLevel level, string errorCode, string friendlyMessage, string developerMessage, Exception? innerException = null)
        {
            return new MADException(errorCode, friendlyMessage, developerMessage, level, innerException);
        }
    }
}
