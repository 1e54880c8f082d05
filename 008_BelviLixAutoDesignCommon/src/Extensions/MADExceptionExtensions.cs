using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Models;

namespace BelviLix.AutoDesign.Common.Extensions
{
    public static class MADExceptionExtensions
    {
        public static MADException ToMADException(this MADExceptionData data)
        {
            // Null passes through as null rather than throwing.
            if (data == null) return null;

            var madException = new MADException(data.ErrorCode, data.FriendlyMessage, data.DeveloperMessage,
                                                data.Level);

            // NOTE: copies MADException properties, members and enumerable items 
            madException.CopyValuesFrom(data, typeof(IMADException));

            return madException;
        }

        public static MADExceptionData ToMADExceptionData(this MADException madEx)
        {
            if (madEx == null) return null;

            var data = new MADExceptionData();

            // NOTE: copies MADException properties, members and enumerable items 
            data.CopyValuesFrom(madEx, typeof(IMADException));

            // NOTE: '.ToString()' has useful stack trace info to pass along
            data.AsString = madEx.ToString();

            return data;
        }
    }
}
