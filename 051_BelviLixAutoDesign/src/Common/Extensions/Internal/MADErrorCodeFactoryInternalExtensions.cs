/*
 * Turns a common-layer ErrorCode into an error code string through the factory, always passing
 * "COMM" as the module part.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Enums.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Factories;

namespace BelviLix.AutoDesign.Common.Extensions.Internal
{
    internal static class MADErrorCodeFactoryInternalExtensions
    {
        /// <summary>
        /// The "G" format yields the member's name, or the number as text if the value has no named
        /// member.
        /// </summary>
        internal static string Create(this IMADErrorCodeFactory factory, ErrorLevel level, ErrorCode errorCode)
        {
            return factory.Create(level, "COMM", errorCode.ToString("G"));
        }
    }
}
