using System;

namespace IxvaNo.WcfAPI.MagiCreate
{
	/// <summary>
	/// The message params.
	/// </summary>
	[Serializable]
	public class MessageParams : MessageParamsBase
	{
		/// <summary>
		/// Gets or sets the message status.
		/// </summary>
		public MessageStatus Status { get; set; }

		/// <summary>
		/// Gets or sets version string..
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// Gets or sets the QPD file path.
		/// </summary>
		public string QpdFile { get; set; }

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString() => $"{Status}, File:{QpdFile}";
	}
}
