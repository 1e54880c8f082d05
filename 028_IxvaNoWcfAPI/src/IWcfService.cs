/*
 * Session-bound duplex contract: clients call Connect to register their callback, then send
 * messages one-way.
 */
using System.ServiceModel;

namespace IxvaNo.WcfAPI
{
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ICallbackService))]
	public interface IWcfService
	{
		[OperationContract(IsOneWay = true)]
		void SendMessageFromClient(string message);

		[OperationContract(IsOneWay = true)]
		void Connect();
	}
}
