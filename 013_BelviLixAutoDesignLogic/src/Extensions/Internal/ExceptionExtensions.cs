/*
 * Builds a MAD result JSON string by hand, with no serializer, from an exception; the exception's
 * static type picks the error code.
 */
using System;

namespace BelviLix.AutoDesign.Logic.Extensions.Internal
{
	internal static class ExceptionExtensions
	{
		internal static string ToJsonSerializedMADResult(this TypeLoadException ex)
		{
			return BuildMADResultJson(ex, "E-MA-LOGIC-TYPE_LOAD_FAILED");
		}

		internal static string ToJsonSerializedMADResult(this Exception ex)
		{
			return BuildMADResultJson(ex, "E-MA-LOGIC-UNHANDLED_FATAL_ERROR");
		}

		static string BuildMADResultJson(Exception ex, string errorCode)
		{
			// Both messages carry the exception message, and the other fields are fixed: empty
			// Solutions and ValidationErrors and a RadiatorHeating domain.
			return "{ " +
					 "\"Solutions\": { }, " +
					 "\"Error\": { " +
					  	$"\"ErrorCode\": \"{errorCode}\", " +
					  	$"\"FriendlyMessage\": \"{EscapeJson(ex.Message)}\", " +
					  	$"\"DeveloperMessage\": \"{EscapeJson(ex.Message)}\" " +
					 "}, " +
					 "\"ValidationErrors\":  { }," +
					 "\"MetaData\": { \"DesignDomain\": \"RadiatorHeating\" }" +
				  "}";
		}

		static string EscapeJson(string value)
		{
			// Backslashes are escaped first so the ones added for quotes and control characters
			// aren't doubled; a null message gives null, which the interpolation writes as
			// nothing.
			return value?.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
		}
	}
}
