/*
 * Bundles a logger, error handler, error-code factory and exception factory passed in by the
 * caller. All but ErrorCodeFactory can be replaced after construction, while ErrorCodeFactory is
 * fixed by the constructor.
 */
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services;

namespace BelviLix.AutoDesign.Common.Services
{
	internal class AppBasicServices: IAppBasicServices
	{
		public AppBasicServices(ILogger logger, IErrorHandler errorHandler, IMADErrorCodeFactory errorCodeFactory, IMADExceptionFactory exceptionFactory)
		{
			Logger = logger;
			ErrorCodeFactory = errorCodeFactory;
			ExceptionFactory = exceptionFactory;
			ErrorHandler = errorHandler;

		}

		public ILogger Logger { get; set; }
		public IErrorHandler ErrorHandler { get; set; }

		public IMADErrorCodeFactory ErrorCodeFactory { get; }

		public IMADExceptionFactory ExceptionFactory { get; set; }
	}
}
