/*
 * Bundles four core services (logger, error handler, error-code factory and exception factory)
 * into one IAppBasicServices object, which the constructor fills from its arguments as given.
 */
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Utils;

namespace BelviLix.AutoDesign.Common.Services {
    public class AppBasicServices : IAppBasicServices {
        public AppBasicServices(
            ILogger logger,
            IErrorHandler errorHandler,
            IMADErrorCodeFactory errorCodeFactory,
            IMADExceptionFactory exceptionFactory
        ) {
            Logger = logger;
            ErrorCodeFactory = errorCodeFactory;
            ExceptionFactory = exceptionFactory;
            ErrorHandler = errorHandler;
        }

        public ILogger Logger { get; set; }
        public IErrorHandler ErrorHandler { get; set; }
        /// <summary>
        /// Unlike the other three, the error-code factory has no setter, so it stays the instance
        /// passed at construction.
        /// </summary>
        public IMADErrorCodeFactory ErrorCodeFactory { get; }
        public IMADExceptionFactory ExceptionFactory { get; set; }
    }
}
