namespace IxvaNo.WcfAPI
{
	/// <summary>
	/// The message status.
	/// </summary>
	public enum MessageStatus
	{
		/// <summary>
		/// Sent in the helper's first message, which OpenChannel waits for.
		/// </summary>
		PipeOpen,

		FileSent,

		FileEdited,

		FileNotEdited
	}
}
