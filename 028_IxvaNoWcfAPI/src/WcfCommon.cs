namespace IxvaNo.WcfAPI
{
	/// <summary>
	/// Argument headers and the endpoint name that host and helper must share.
	/// </summary>
	public static class WcfCommon
	{
		/// <summary>
		/// The mode header.
		/// </summary>
		public const string ModeHeader = "/MODE:";

		/// <summary>
		/// The pipe header.
		/// </summary>
		public const string PipeHeader = "/PIPE:";

		/// <summary>
		/// The end point address.
		/// </summary>
		public const string EndPointAddress = "BelviLix_MagiCreate";
	}
}
