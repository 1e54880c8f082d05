/*
 * Builds error MADResult objects, and their data-contract JSON, from four sources: a MAD
 * exception, an API error code, a list of validation errors, or an RPC reply. Exception and reply
 * sources copy their three message fields as they are. Code-based results look up the friendly and
 * developer texts from resources and build the full error code through the API error code
 * extension. An instance is created and cached by ResolveInternal with the container's
 * IAppServices.
 */
using System.Collections.Generic;

using BelviLix.AutoDesign.API.Internal.Extensions;
using BelviLix.AutoDesign.API.Internal.Services;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.GRPC.Common.Models;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Utils;

using static BelviLix.AutoDesign.Common.Enums.ErrorLevel;

using ErrorCode = BelviLix.AutoDesign.API.Internal.Enum.ErrorCode;

namespace BelviLix.AutoDesign.API.Internal.Factories
{
	internal sealed class MADResultFactory
	{
		public MADResultFactory(
			IAppServices services)
		{
			Services = services;
		}

		IAppServices Services { get; }

		public string CreateErrorResultJSON(MADException madEx)
		{
			// The cast selects the IMADException overload; without it the call would bind back to
			// this method and recurse without end.
			return CreateErrorResultJSON((IMADException)madEx);
		}

		public string CreateErrorResultJSON(IMADException madEx)
		{
			return SerializationUtils.SerializeToJSONUsingDataContracts(CreateErrorResult(madEx));
		}

		internal string CreateErrorResultJSON(ErrorCode errorCode)
		{
			return SerializationUtils.SerializeToJSONUsingDataContracts(CreateErrorResult(errorCode));
		}

		public string CreateErrorResultJSON(List<ValidationError> validationErrors)
		{
			return SerializationUtils.SerializeToJSONUsingDataContracts(CreateErrorResult(validationErrors));
		}

		public IMADResult CreateErrorResult(MADException madEx)
		{
			return CreateErrorResult((IMADException)madEx);
		}

		public IMADResult CreateErrorResult(IMADException madEx)
		{
			return new MADResult(isError: true)
			{
				Error = new Error()
				{
					DeveloperMessage = madEx.DeveloperMessage,
					ErrorCode = madEx.ErrorCode,
					FriendlyMessage = madEx.FriendlyMessage
				}
			};
		}

		internal IMADResult CreateErrorResult(ErrorCode errorCode)
		{
			return new MADResult(isError: true)
			{
				Error = new Error()
				{
					DeveloperMessage = GetDeveloperMessage(errorCode),
					ErrorCode = GetErrorCode(Common.Enums.ErrorLevel.Error, errorCode),
					FriendlyMessage = GetFriendlyMessage(errorCode)
				}
			};
		}

		public IMADResult CreateErrorResult(List<ValidationError> validationErrors)
		{
			// Starts from the PARAMETER_INVALID result. If attaching the errors fails, the result
			// is still returned without them.
			var result = CreateErrorResult(ErrorCode.PARAMETER_INVALID);
			result.TrySetValidationErrors(validationErrors);
			return result;
		}

		public IMADResult CreateErrorResult(MethodInvokeReplyData replyData)
		{
			return new MADResult(isError: true)
			{
				Error = new Error()
				{
					DeveloperMessage = replyData.DeveloperMessage,
					ErrorCode = replyData.ErrorCode,
					FriendlyMessage = replyData.FriendlyMessage
				}
			};
		}

		string GetErrorCode(Common.Enums.ErrorLevel level, ErrorCode errorCode)
		{
			// The level always comes from GetErrorLevel, so every code-based result is built at
			// Error level.
			var runtimeLevel = GetErrorLevel(errorCode);			
			return Services.ErrorCodeFactory.Create(runtimeLevel, errorCode);
		}

		string GetFriendlyMessage(ErrorCode errorCode)
		{
			return Services.Resources.GetTextResource(errorCode, isFriendly: true);
		}

		string GetDeveloperMessage(ErrorCode errorCode)
		{
			// The base developer text is followed by any additional message after a space, e.g.
			// "Invalid input." and "See field X" give "Invalid input. See field X".
			return Services.Resources.GetTextResource(errorCode, isFriendly: false) + GetDeveloperMessagePostfix(errorCode);
		}

		string GetDeveloperMessagePostfix(ErrorCode errorCode)
		{
			string additionalMessage = GetAdditionalDeveloperMessage(errorCode);
			if(!string.IsNullOrEmpty(additionalMessage))
			{
				return " " + additionalMessage;
			}
			return string.Empty;
		}

		internal string GetAdditionalDeveloperMessage(ErrorCode errorCode)
		{
			return Services.Resources.GetDeveloperMessage(errorCode, true);
		}

		Common.Enums.ErrorLevel GetErrorLevel(ErrorCode errorCode)
		{
			// Returns Error for every code.
			return Common.Enums.ErrorLevel.Error;
		}
	}
}
