/*
 * Status fields shared by both reply kinds; MADClient copies them one to one from the gRPC
 * replies.
 */
namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    internal abstract class ReplyDataBase
    {
        public bool Success { get; set; }
        public string StatusCode { get; set; }
        public string ErrorCode { get; set; }
        public string FriendlyMessage { get; set; }
        public string DeveloperMessage { get; set; }
    }
}
