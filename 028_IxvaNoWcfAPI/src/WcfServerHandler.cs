using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace IxvaNo.WcfAPI
{
	/// <summary>
	/// The WCF server handler.
	/// </summary>
	/// <typeparam name="T">The message params.</typeparam>
	public class WcfServerHandler<T> where T : MessageParamsBase
	{ 
		/// <summary>
		/// The pipe address.
		/// </summary>
		private static readonly string PipeAddress = "net.pipe://localhost/";

		/// <summary>
		/// The open timeout.
		/// </summary>
		private static readonly TimeSpan OpenTimeout = new TimeSpan(0, 10, 0);

		/// <summary>
		/// The close timeout.
		/// </summary>
		private static readonly TimeSpan CloseTimeout = new TimeSpan(0, 10, 0);

		/// <summary>
		/// The send timeout.
		/// </summary>
		private static readonly TimeSpan SendTimeout = new TimeSpan(1, 30, 0);

		/// <summary>
		/// The receive timeout.
		/// </summary>
		private static readonly TimeSpan ReceiveTimeout = new TimeSpan(1, 30, 0);

		/// <summary>
		/// The open channel timeout span.
		/// </summary>
		private static readonly TimeSpan OpenChannelResetEventTimeSpan = new TimeSpan(0, 0, 30);

		/// <summary>
		/// The receive message timeout.
		/// </summary>
		private static readonly TimeSpan ReceiveMessageResetEventTimeSpan = new TimeSpan(1, 31, 0);

		/// <summary>
		/// The host.
		/// </summary>
		private static ServiceHost host;

		/// <summary>
		/// Prevents a default instance of the <see cref="WcfServerHandler{T}"/> class from being created.
		/// </summary>
		private WcfServerHandler()
		{
		}

		/// <summary>
		/// Gets or sets the message from client.
		/// </summary>
		public T MessageFromClient { get; set; }

		/// <summary>
		/// Opens the channel.
		/// </summary>
		/// <param name="exePath">The exe path.</param>
		/// <param name="commandLineArguments">The command line arguments.</param>
		/// <returns>The WCF server handler instance.</returns>
		public static WcfServerHandler<T> OpenChannel(string exePath, string commandLineArguments)
		{
			// The pipe opens and the helper starts on a worker task while this thread waits for
			// the helper's first message.
			Task task = new Task(
				() =>
				{
					OpenPipe(exePath, commandLineArguments);
				});

			// Reset and set the flag before waiting; SendMessageFromClient clears the flag and
			// signals, so if the event stays unset the flag still reads true after the wait.
			WcfService.ResetEvent.Reset();
			WcfService.IsTimeoutReached = true;
			task.Start();
			// Waits at most 30 seconds for the helper's first message.
			WcfService.ResetEvent.WaitOne(OpenChannelResetEventTimeSpan);

			if (WcfService.IsTimeoutReached == false)
			{
				// Parsing the first message here makes a malformed reply throw to the caller
				// instead of returning a handler.
				JsonConvert.DeserializeObject<T>(WcfService.MessageFromClient);
				WcfService.ResetEvent.Reset();

				return new WcfServerHandler<T>();
			}
			
			// Null means the helper sent nothing within the open timeout.
			return null;
		}

		/// <summary>
		/// Send callback request.
		/// </summary>
		/// <param name="messageParams">Callback message.</param>
		/// <returns>The response code.</returns>
		public int SendCallbackMessage(T messageParams)
		{
			Task task = new Task(
			() =>
			{
				SendCallback(messageParams);
			});

			// Same handshake as OpenChannel; the wait of 1 h 31 min is one minute longer than the
			// binding's 1 h 30 min send and receive timeouts.
			WcfService.ResetEvent.Reset();
			WcfService.IsTimeoutReached = true;
			task.Start();
			WcfService.ResetEvent.WaitOne(ReceiveMessageResetEventTimeSpan);

			if (WcfService.IsTimeoutReached == false)
			{
				MessageFromClient = JsonConvert.DeserializeObject<T>(WcfService.MessageFromClient);

				WcfService.ResetEvent.Reset();

				// 0 means a reply arrived and MessageFromClient holds it; -1 means the wait ran
				// out.
				return 0;
			}

			return -1;
		}

		/// <summary>
		/// Opens the pipe.
		/// </summary>
		/// <param name="exePath">The exe path.</param>
		/// <param name="commandLineArguments">The command line arguments.</param>
		private static void OpenPipe(string exePath, string commandLineArguments)
		{
			try
			{
				// Only one host exists across all handlers; opening again closes the previous one.
				host?.Close();

				string id = Guid.NewGuid().ToString();
				string url = PipeAddress + id + "/";
				host = new ServiceHost(typeof(WcfService), new Uri(url));

				NetNamedPipeBinding netNamedPipeBinding = new NetNamedPipeBinding();
				netNamedPipeBinding.OpenTimeout = OpenTimeout;
				netNamedPipeBinding.CloseTimeout = CloseTimeout;
				netNamedPipeBinding.SendTimeout = SendTimeout;
				netNamedPipeBinding.ReceiveTimeout = ReceiveTimeout;
				host.AddServiceEndpoint(typeof(IWcfService), netNamedPipeBinding, WcfCommon.EndPointAddress);
				host.Open();

				// The helper gets the full endpoint URL appended to the arguments, so callers
				// should end them with the pipe header.
				Process.Start(exePath, commandLineArguments + url + WcfCommon.EndPointAddress);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sends the callback.
		/// </summary>
		/// <param name="messageParams">The message params.</param>
		private void SendCallback(T messageParams)
		{
			try
			{
				string serializedParams = JsonConvert.SerializeObject(messageParams);

				// Uses the callback registered by the most recent Connect; before that it is null
				// and the exception ends the wait with the flag still set.
				WcfService.Callback.SendMessageFromServer(serializedParams);
			}
			catch (Exception)
			{
				WcfService.ResetEvent.Set();
			}
		}	
	}
}
