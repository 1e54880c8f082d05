/*
 * Builds a MADException from its parts, passing friendlyMessage as the exception message,
 * developerMessage as its developer message, and the level, code and optional inner exception
 * unchanged.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;

namespace BelviLix.AutoDesign.Common.Factories
{
    internal class MADExceptionFactory : IMADExceptionFactory
    {
        #region Methods

        public MADException Create(ErrorLevel level, string errorCode, string friendlyMessage, string developerMessage, Exception innerException = null)
        {
            return new MADException(
                code: errorCode,
                message: friendlyMessage,
                messageDeveloper: developerMessage,
                level: level,
                innerException: innerException
            );
        }

        #endregion
    }
}
