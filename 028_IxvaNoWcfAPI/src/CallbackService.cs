/*
 * Receives server messages on the client, keeping the raw string and parsing it as T.
 */
using Newtonsoft.Json;

namespace IxvaNo.WcfAPI
{
	public class CallbackService<T> : ICallbackService where T : MessageParamsBase
	{
		public string MessageFromServer { get; set; }

		public void SendMessageFromServer(string message)
		{
			MessageFromServer = message;

			JsonConvert.DeserializeObject<T>(message);
		}
	}
}
