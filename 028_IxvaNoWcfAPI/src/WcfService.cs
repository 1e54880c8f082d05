using System.ServiceModel;
using System.Threading;

namespace IxvaNo.WcfAPI
{
	/// <summary>
	/// The WCF service.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
	public class WcfService : IWcfService
	{
		/// <summary>
		/// Gets the reset event.
		/// </summary>
		public static ManualResetEvent ResetEvent { get; } = new ManualResetEvent(false);

		/// <summary>
		/// Gets or sets a value indicating whether [time out reached].
		/// </summary>
		public static bool IsTimeoutReached { get; set; }

		/// <summary>
		/// Gets or sets the message from client.
		/// </summary>
		public static string MessageFromClient { get; set;}

		/// <summary>
		/// Gets or sets the callback.
		/// </summary>
		public static ICallbackService Callback { get; set; }

		/// <summary>
		/// Connect to callback service.
		/// </summary>
		public void Connect() => Callback = OperationContext.Current.GetCallbackChannel<ICallbackService>();

		/// <summary>
		/// Sends the message from client.
		/// </summary>
		/// <param name="message">The message.</param>
		public void SendMessageFromClient(string message)
		{
			// All state is static and shared by every session, so only one exchange at a time can
			// be tracked.
			MessageFromClient = message;
			// Clearing the flag before Set makes the waiting thread read it as false once it
			// wakes.
			IsTimeoutReached = false;
			ResetEvent.Set();
		}
	}
}
