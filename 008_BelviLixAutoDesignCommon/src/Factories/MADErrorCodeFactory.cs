/*
 * Builds hyphen-separated error codes of the form level-software-module-code. The instance
 * overload fills in the software abbreviation from the current runtime app. The static overload
 * does the formatting.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;

namespace BelviLix.AutoDesign.Common.Factories
{
    public class MADErrorCodeFactory : IMADErrorCodeFactory
    {
        public MADErrorCodeFactory(IRuntimeService runtime)
        {
            Runtime = runtime;
        }

        private IRuntimeService Runtime { get; }

        /// <summary>
        /// Null when the runtime or its CurrentApp is null, which later becomes the "UNKNOWN"
        /// segment.
        /// </summary>
        public string? SoftwareAbbreviation => Runtime?.CurrentApp?.Type.ToAbbreviation();

        public string Create(ErrorLevel level, string moduleAbbreviation, string id)
        {
            return Create(level, SoftwareAbbreviation, moduleAbbreviation, id);
        }

        public static string Create(ErrorLevel level, string? softwareAbbr, string moduleAbbr, string errorCode)
        {
            // For example, a null software abbreviation with module "CORE" and code "042" gives
            // the level's first character followed by "-UNKNOWN-CORE-042".
            return $"{level.GetFirstCharacter()}" +
                $"-{GetValueOrDefault(softwareAbbr)}-{GetValueOrDefault(moduleAbbr)}-{GetValueOrDefault(errorCode)}";
        }

        private static string GetValueOrDefault(string? value)
        {
            return string.IsNullOrEmpty(value) ? "UNKNOWN" : value;
        }
    }
}
