/*
 * Converts between MADException and its data form MADExceptionData in both directions; each
 * direction returns null for null input. Properties are copied through the IMADException property
 * set.
 */
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Models;

namespace BelviLix.AutoDesign.Common.Extensions
{
    internal static class MADExceptionExtensions
    {
        public static MADException ToMADException(this MADExceptionData data)
        {
            if (data == null)
            {
                return null;
            }

            // The constructor takes the core values; the remaining IMADException properties are
            // copied afterwards and deep-cloned, so the exception holds its own copies of the
            // data's values.
            var exception = new MADException(
                data.ErrorCode,
                data.FriendlyMessage,
                data.DeveloperMessage,
                data.Level
            );

            exception.CopyValuesFrom(data, typeof(IMADException), cloneValues: true);

            return exception;
        }

        public static MADExceptionData ToMADExceptionData(this MADException madEx)
        {
            if (madEx == null)
            {
                return null;
            }

            var data = new MADExceptionData();

            // Takes the default of CopyValuesFrom, which clones the values.
            data.CopyValuesFrom(madEx, typeof(IMADException));

            // Stores the exception's ToString text next to the copied properties.
            data.AsString = madEx.ToString();

            return data;
        }
    }
}
