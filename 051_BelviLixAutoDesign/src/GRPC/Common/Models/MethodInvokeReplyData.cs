/*
 * Method-call reply; JSON holds the body, which is "{}" when MADClient maps an RpcException.
 */
namespace BelviLix.AutoDesign.GRPC.Common.Models
{
    internal class MethodInvokeReplyData : ReplyDataBase
    {
        public string JSON { get; set; }
    }
}
