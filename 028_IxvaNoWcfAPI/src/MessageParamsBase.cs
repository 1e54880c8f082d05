/*
 * Empty serializable base marking types the handlers accept as message parameters.
 */
using System;

namespace IxvaNo.WcfAPI
{
	[Serializable]
	public abstract class MessageParamsBase
	{
	}
}
