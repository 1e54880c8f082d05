/*
 * Minimal service bundle: logger, error handler and exception factory.
 */
using BelviLix.AutoDesign.Common.Interfaces.Factories;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IAppBasicServices
    {
        ILogger Logger { get; }
        IErrorHandler ErrorHandler { get; }
        IMADExceptionFactory ExceptionFactory { get; }
    }
}
