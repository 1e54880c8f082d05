/*
 * Builds MADException instances from the module's ErrorCode values through Create overloads that
 * call one another. The overload taking a custom developer message fetches the code's friendly and
 * developer texts. It then passes them to the last overload, which turns the code into a
 * module-prefixed error code before calling the factory. The resource service and error-code
 * factory come from app services resolved lazily from the DI container on first use.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using SyveRia.Adapter.Enums.Internal;
using SyveRia.Adapter.Module;
using System;

namespace SyveRia.Adapter.Extensions.Internal
{
    internal static class MADExceptionFactoryInternalExtensions
    {
        private static Lazy<IAppServices> _Services { get; } = new Lazy<IAppServices>(() => DIContainer.Instance.Resolve<IAppServices>());
        private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;
        private static IAppServices Services => _Services.Value;

        internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code)
        {
            return factory.Create(level, code, null);
        }

        internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, Exception innerException)
        {
            var textResource = Services.Resources.GetDeveloperMessage(code);

            // A looked-up text that is the resource service's default placeholder is dropped, so
            // no placeholder text gets appended to the developer message later.
            if (!String.IsNullOrEmpty(textResource) && textResource.IsDefaultTextResource())
            {
                textResource = null;
            }

            return factory.Create(level, code, textResource, innerException);
        }

        internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, string customDeveloperMessage, Exception innerException = null)
        {
            var friendlyMessage = Services.Resources.GetTextResource(code);
            // This developer text is the code's non-localized plain text resource, not its -DEV
            // developer-message key.
            var developerMessage = Services.Resources.GetTextResource(code, false);
            // The custom text is appended after one space: base text "X" with custom text "Y"
            // gives "X Y". A null or empty custom text leaves the base text unchanged.
            var devMessage = String.IsNullOrEmpty(customDeveloperMessage) ? developerMessage : developerMessage + " " + customDeveloperMessage;

            return factory.Create(level, code, friendlyMessage, devMessage, innerException);
        }

        internal static MADException Create(this IMADExceptionFactory factory, ErrorLevel level, ErrorCode code, string friendlyMessage, string developerMessage, Exception innerException = null)
        {
            // The resulting error code combines the level, the module abbreviation and the enum
            // name.
            var errorCode = Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, code.ToString());

            return factory.Create(level, errorCode, friendlyMessage, developerMessage, innerException);
        }
    }
}
