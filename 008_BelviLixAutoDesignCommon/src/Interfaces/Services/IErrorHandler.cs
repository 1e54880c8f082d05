/*
 * Handles exceptions, with one overload for the interface and one for the concrete exception
 * class.
 */
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IErrorHandler
    {
        void HandleException(IMADException madEx);
        void HandleException(MADException madEx);
    }
}
