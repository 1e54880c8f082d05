/*
 * Builds MAD exceptions from the Logic module's error codes. The overloads chain down to the last
 * one. Given a code, the chain reads the friendly and standard texts from resources and appends
 * any custom developer message. The last overload builds the error tag and calls the factory.
 * IAppServices is resolved lazily from the DI container on first call.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Logic.Enums.Internal;
using System;

namespace BelviLix.AutoDesign.Logic.Extensions.Internal
{
    internal static class MADExceptionFactoryInternalExtensions
    {
        #region Private

        private static string CurrentModuleAbbreviation
        {
            get { return Logic.Module.StaticValues.CurrentModuleAbbreviation; }
        }

        private static IAppServices Services
        {
            get { return _Services.Value; }
        }

        private readonly static Lazy<IAppServices> _Services = new Lazy<IAppServices>(() =>
            DIContainer.Instance.Resolve<IAppServices>()
        );
        #endregion

        #region Internal

        internal static MADException Create(this IMADExceptionFactory factory,
            ErrorLevel level, ErrorCode code)
        {
            // The null binds to the inner-exception overload, which C# prefers over the string
            // overload because it needs no default argument.
            return Create(factory, level, code, null);
        }

        internal static MADException Create(this IMADExceptionFactory factory,
            ErrorLevel level, ErrorCode code,
            Exception innerException)
        {
            return Create(factory, level, code, null, innerException);
        }

        internal static MADException Create(this IMADExceptionFactory factory,
            ErrorLevel level, ErrorCode code,
            string customDeveloperMessage, Exception innerException = null)
        {
            // The friendly text is localized and the standard text is not; both use the
            // module-prefixed key first.
            string friendlyMessage = Services.Resources.GetTextResource(code, true);
            string standardMessage = Services.Resources.GetTextResource(code, false);
            // A custom message follows the standard one after a space, e.g. "X failed" and "id 7"
            // give "X failed id 7"; a null or empty custom message leaves the standard text alone.
            string developerMessage = string.IsNullOrEmpty(customDeveloperMessage) ? standardMessage : standardMessage + " " + customDeveloperMessage;
            return Create(factory, level, code, friendlyMessage, developerMessage, innerException);
        }

        internal static MADException Create(this IMADExceptionFactory factory,
            ErrorLevel level, ErrorCode code,
            string friendlyMessage, string developerMessage, Exception innerException = null)
        {
            // The id is the code's member name, e.g. PARAMETER_MISSING, with the module
            // abbreviation LOGIC.
            string errorCode = Services.ErrorCodeFactory.Create(
                level: level,
                moduleAbbreviation: CurrentModuleAbbreviation,
                id: code.ToString("G"));

            return factory.Create(level, errorCode,
                friendlyMessage,
                developerMessage,
                innerException);
        }

        #endregion
    }
}
