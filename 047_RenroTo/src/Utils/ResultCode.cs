// Outcome of a QbaseController operation.
namespace RenroTo.Utils
{
    public enum ResultCode
    {
        OK,
        WARNING,
        FATAL
    }
}
