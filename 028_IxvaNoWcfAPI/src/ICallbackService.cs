/*
 * Callback contract the server calls one-way on the client through the duplex channel.
 */
using System.ServiceModel;

namespace IxvaNo.WcfAPI
{
	[ServiceContract]
	public interface ICallbackService
	{
		[OperationContract(IsOneWay = true)]
		void SendMessageFromServer(string message);

		string MessageFromServer { get; set; }
	}
}
