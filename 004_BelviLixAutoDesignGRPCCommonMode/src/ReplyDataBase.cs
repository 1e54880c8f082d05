/*
 * Status fields that both reply types inherit: a success flag, status and error codes, and
 * messages for users and for developers.
 */
namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    public abstract class ReplyDataBase
    {
        public bool Success { get; set; }

        public string StatusCode { get; set; }

        public string ErrorCode { get; set; }

        public string FriendlyMessage { get; set; }

        public string DeveloperMessage { get; set; }
    }
}
