using System.Collections.Generic;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Logic.Enums.Internal;
using BelviLix.AutoDesign.Logic.Extensions;
using BelviLix.AutoDesign.Logic.Extensions.Internal;

using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Utils;

using ErrorCode = BelviLix.AutoDesign.Logic.Enums.Internal.ErrorCode;

namespace BelviLix.AutoDesign.Logic.Factories;

/// <summary>
/// Factory for the results that the assembly front-end returns to the calling application.
/// </summary>
internal sealed class MADResultFactory
{
    #region Static

    /// <summary>
    /// Used as the module part of every error code this factory builds.
    /// </summary>
    private static string CurrentModuleAbbreviation => Logic.Module.StaticValues.CurrentModuleAbbreviation;

    #endregion

    /// <summary>
    /// Initializes new instance.
    /// </summary>
    public MADResultFactory(IAppServices services)
    {
        this.Services = services;
    }

    #region Convenience methods

    private IAppServices Services { get; }

    /// <summary>
    /// Create error result *JSON string* of the <see cref="MADException"/> specified.
    /// </summary>
    public string CreateErrorResultJSON(MADException madEx)
    {
        // The cast sends the call to the IMADException overload so that both overloads share one
        // implementation.
        return CreateErrorResultJSON((IMADException)madEx);
    }

    /// <summary>
    /// Create error result *JSON string* of the <see cref="IMADException"/> specified.
    /// </summary>
    public string CreateErrorResultJSON(IMADException madEx)
    {
        return CreateErrorResult(madEx).SerializeToJSONUsingDataContracts();
    }

    /// <summary>
    /// Create error result *JSON string* of the <see cref="ErrorCode"/> specified.
    /// </summary>
    internal string CreateErrorResultJSON(ErrorCode errorCode)
    {
        return CreateErrorResult(errorCode).SerializeToJSONUsingDataContracts();
    }

    /// <summary>
    /// Create error result from <see cref="ValidationError"/>s.
    /// </summary>
    public string CreateErrorResultJSON(List<ValidationError> validationErrors)
    {
        return CreateErrorResult(validationErrors).SerializeToJSONUsingDataContracts();
    }

    /// <summary>
    /// Create error result <see cref="IMADResult"/> of the <see cref="MADException"/> specified.
    /// </summary>
    public IMADResult CreateErrorResult(MADException madEx)
    {
        return CreateErrorResult((IMADException)madEx);
    }

    /// <summary>
    /// Create error result <see cref="IMADResult"/> of the <see cref="IMADException"/> specified.
    /// </summary>
    public IMADResult CreateErrorResult(IMADException madEx)
    {
        // Takes the code and messages from the exception unchanged. ValidationErrors is not set
        // here.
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

    /// <summary>
    /// Create error result <see cref="IMADResult"/> of the <see cref="ErrorCode"/> specified.
    /// </summary>
    internal IMADResult CreateErrorResult(ErrorCode errorCode, List<ValidationError>? validationErrors = null)
    {
        // A null list becomes an empty list, so the result always holds a non-null collection.
        return new MADResult(isError: true)
        {
            Error = new Error()
            {
                DeveloperMessage = GetDeveloperMessage(errorCode),
                ErrorCode = GetErrorCode(ErrorLevel.Error, errorCode),
                FriendlyMessage = GetFriendlyMessage(errorCode)
            },
            ValidationErrors = validationErrors ?? new List<ValidationError>()
        };
    }

    /// <summary>
    /// Create error result <see cref="IMADResult"/> of the <see cref="ValidationError"/>s specified.
    /// </summary>
    public IMADResult CreateErrorResult(List<ValidationError> validationErrors)
    {
        // Any list of validation errors is reported under PARAMETER_INVALID.
        IMADResult errorResult = CreateErrorResult(ErrorCode.PARAMETER_INVALID);
        // Goes through TrySetValidationErrors on the interface, replacing the empty list set by
        // the call above.
        errorResult.TrySetValidationErrors(validationErrors);
        return errorResult;
    }

    private string GetErrorCode(ErrorLevel level, ErrorCode errorCode)
    {
        ErrorLevel errorLevel = GetErrorLevel(errorCode);
        // The "G" format gives the enum member name, for example "ROUTING_FAILED", and not its
        // number.
        return Services.ErrorCodeFactory.Create(errorLevel,
            CurrentModuleAbbreviation, errorCode.ToString("G"));
    }

    private string GetFriendlyMessage(ErrorCode errorCode)
    {
        return Services.Resources.GetTextResource(errorCode, isLocalized: true);
    }

    private string GetDeveloperMessage(ErrorCode errorCode)
    {
        // The base text is the unlocalized resource text. A registered developer message, if any,
        // is added after it with one space between.
        return Services.Resources.GetTextResource(errorCode, isLocalized: false) + GetDeveloperMessagePostfix(errorCode);
    }

    private string GetDeveloperMessagePostfix(ErrorCode errorCode)
    {
        string additionalDeveloperMessage = GetAdditionalDeveloperMessage(errorCode);
        // Null or empty messages give no postfix, so no trailing space is added.
        if (!string.IsNullOrEmpty(additionalDeveloperMessage))
            return $" {additionalDeveloperMessage}";

        return string.Empty;
    }

    internal string GetAdditionalDeveloperMessage(ErrorCode errorCode)
    {
        // This asks for the localized developer message, while the base text above asks for the
        // unlocalized one.
        return Services.Resources.GetDeveloperMessage(errorCode, isLocalized: true);
    }

    private ErrorLevel GetErrorLevel(ErrorCode errorCode)
    {
        // Every code maps to ErrorLevel.Error.
        return ErrorLevel.Error;
    }

    #endregion
}
