namespace IxvaNo.WcfAPI
{
	/// <summary>
	/// The operation mode.
	/// </summary>
	public enum OperationMode
	{
		/// <summary>
		/// Modes passed to the helper after the mode header on the command line.
		/// </summary>
		SingleProduct,

		MultipleProducts,

		Free
	}
}
