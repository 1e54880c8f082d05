/*
 * Formats error code strings as level-software-module-code, joined by hyphens. The instance
 * overload fills the software part from the current app type held by the runtime service. The
 * static overload takes every part explicitly. Any null or empty part becomes "UNKNOWN", so the
 * result always has four segments.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Factories;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;

namespace BelviLix.AutoDesign.Common.Factories
{
    internal class MADErrorCodeFactory : IMADErrorCodeFactory
    {
        #region Properties

        private IRuntimeService Runtime { get; }

        /// <summary>
        /// Null when the runtime or its current app is null, which the static Create then turns
        /// into "UNKNOWN".
        /// </summary>
        public string SoftwareAbbreviation => Runtime?.CurrentApp?.Type.ToAbbreviation();

        #endregion


        #region Public API


        public MADErrorCodeFactory(IRuntimeService runtime)
        {
            Runtime = runtime;
        }

        public string Create(ErrorLevel level, string moduleAbbr, string errorCode)
        {
            return Create(level, SoftwareAbbreviation, moduleAbbr, errorCode);
        }

        /// <summary>
        /// Example: with level first character L, a null software abbreviation, module "COMM" and
        /// code "17", the result is "L-UNKNOWN-COMM-17".
        /// </summary>
        public static string Create(ErrorLevel level, string softwareAbbr, string moduleAbbr, string errorCode)
        {
            string errorLevel = level.GetFirstCharacter();
            string softwareAbbreviation = GetValueOrDefault(softwareAbbr);
            string moduleAbreviation = GetValueOrDefault(moduleAbbr);
            string errorCodeValid = GetValueOrDefault(errorCode);

            return $"{errorLevel}-{softwareAbbreviation}-{moduleAbreviation}-{errorCodeValid}";
        }

        #endregion


        #region Private Helper Methods

        private static string GetValueOrDefault(string value)
        {
            // Only null and empty are replaced; whitespace-only values pass through unchanged.
            return string.IsNullOrEmpty(value) ? "UNKNOWN" : value;
        }

        #endregion

    }
}
