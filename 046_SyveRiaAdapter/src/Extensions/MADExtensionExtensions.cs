/*
 * Maps an IMADException to a new Error by copying its error code, friendly message and developer
 * message, so the exception's details can travel as result data.
 */
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace SyveRia.Adapter.Extensions
{
    internal static class MADExtensionExtensions
    {
        public static Error ToError(this IMADException madEx)
        {
            return new Error
            {
                ErrorCode = madEx.ErrorCode,
                FriendlyMessage = madEx.FriendlyMessage,
                DeveloperMessage = madEx.DeveloperMessage,
            };
        }
    }
}
