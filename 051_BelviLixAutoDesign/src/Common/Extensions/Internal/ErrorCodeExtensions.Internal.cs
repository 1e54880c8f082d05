/*
 * Turns an ErrorCode into a formatted error code string by passing the level, this module's fixed
 * abbreviation and the code's member name to the error code factory from the app services.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Enums.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;

namespace BelviLix.AutoDesign.Common.Extensions.Internal
{
    internal static class ErrorCodeExtensions
    {
        private static string CurrentModuleAbbreviation { get; } = "COMM";

        /// <summary>
        /// Resolved from the DI container only on first use, so the container must be configured
        /// before the first conversion, not before this class loads.
        /// </summary>
        private static Lazy<IAppServices> _Services { get; } =
            new Lazy<IAppServices>(() => DIContainer.Instance.Resolve<IAppServices>());

        private static IAppServices Services => _Services.Value;


        internal static string ToMADErrorCode(this ErrorCode code, ErrorLevel level = ErrorLevel.Error)
        {
            return Services.ErrorCodeFactory.Create(level, CurrentModuleAbbreviation, code.ToString("G"));
        }
    }
}
