/*
 * Method-call reply that carries its result as a JSON string.
 */
namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    public class MethodInvokeReplyData : ReplyDataBase
    {
        public string JSON { get; set; }
    }
}
