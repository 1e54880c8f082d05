using System;
using System.ServiceModel;
using Newtonsoft.Json;

namespace IxvaNo.WcfAPI
{
	/// <summary>
	/// The WCF client handler.
	/// </summary>
	public class WcfClientHandler 
	{
		/// <summary>
		/// The WCF service.
		/// </summary>
		private IWcfService wcfService;

		/// <summary>
		/// The pipe factory.
		/// </summary>
		private DuplexChannelFactory<IWcfService> pipeFactory;

		/// <summary>
		/// Gets or sets the callback.
		/// </summary>
		public ICallbackService Callback { get; set; }

		/// <summary>
		/// Connect to channel.
		/// </summary>
		/// <typeparam name="T">The message parameters.</typeparam>
		/// <param name="pipeName">The pipe name.</param>
		public void ConnectToChannel<T>(string pipeName) where T : MessageParamsBase
		{
			// The callback instance must exist before the channel, because the instance context
			// wraps it for duplex replies.
			Callback = new CallbackService<T>();
			InstanceContext instanceContext = new InstanceContext(Callback);

			pipeFactory = new DuplexChannelFactory<IWcfService>(instanceContext, new NetNamedPipeBinding(), new EndpointAddress(pipeName));

			// Connect registers this client's callback channel on the host, which needs it before
			// it can send messages back.
			wcfService = pipeFactory.CreateChannel();
			wcfService.Connect();
		}

		/// <summary>
		/// Disconnect.
		/// </summary>
		public void DisconnectFromChannel()
		{
			// Only the factory is closed; the channel from CreateChannel is not closed separately.
			pipeFactory.Close();
		}

		/// <summary>
		/// Send a message from the client.
		/// </summary>
		/// <typeparam name="T">The message params.</typeparam>
		/// <param name="messageParams">The message params.</param>
		public void SendMessageFromClient<T>(T messageParams) where T : MessageParamsBase
		{
			// Serialization and send failures are swallowed, so a failed send shows up on the host
			// only as a timeout.
			try
			{
				string serializedParams = JsonConvert.SerializeObject(messageParams);

				// Before ConnectToChannel the service is null and the message is silently dropped.
				if (wcfService != null)
				{
					wcfService.SendMessageFromClient(serializedParams);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
