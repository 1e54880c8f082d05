/*
 * An error code with separate friendly and developer messages.
 */
namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IError
    {
        string ErrorCode { get; }
        string FriendlyMessage { get; }
        string DeveloperMessage { get; }
    }
}
