// The logging contract that QbaseController and the models report through; ErrorHandler implements it.
namespace RenroTo.Utils
{
    public interface IErrorHandler
    {
        void AddFatalError(PException error);
        void AddError(PException error);
        void AddWarning(string warning);
        void AddInformation(string information);
        void AddDebug(string information);
    }
}
