/*
 * Creates a MADException from severity, code and two messages, optionally wrapping an inner
 * exception, which defaults to null.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using System;

namespace BelviLix.AutoDesign.Common.Interfaces.Factories
{
    public interface IMADExceptionFactory
    {
        MADException Create(ErrorLevel level, string code, string friendlyMessage, string developerMessage, Exception innerException = null);
    }
}
