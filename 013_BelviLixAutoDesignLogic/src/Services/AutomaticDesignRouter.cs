using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models.Telemetry;
using BelviLix.AutoDesign.Common.Models.Telemetry.Args;
using BelviLix.AutoDesign.Common.Utils;
using BelviLix.AutoDesign.Feedback.Interfaces.Factories;
using BelviLix.AutoDesign.Feedback.Models;
using BelviLix.AutoDesign.Feedback.Services;
using BelviLix.AutoDesign.Logic.Enums.Internal;
using BelviLix.AutoDesign.Logic.Extensions;
using BelviLix.AutoDesign.Logic.Extensions.Internal;
using BelviLix.AutoDesign.Logic.Factories;
using BelviLix.AutoDesign.Logic.Interfaces.Services;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;
using BelviLix.AutoDesign.Models.Validation;
using BelviLix.AutoDesign.Models.Validation.Enums;
using BelviLix.AutoDesign.Models.Validation.Validators;
using BelviLix.AutoDesign.Models.Utils;
using SerializationUtils = BelviLix.AutoDesign.Models.Utils.SerializationUtils;
using System.Linq;
using SyveRia.Adapter.Interfaces;

namespace BelviLix.AutoDesign.Logic.Services
{
    /// <summary>
    /// Generic Routing component which is desinged to use all routing strategies supported by this component for generating an automatic design.
    /// </summary>
    public class AutomaticDesignRouter : IAutomaticDesignRouter
    {
        internal AutomaticDesignRouter(
            IAppServices services,
            MADResultFactory resultFactory,
            IMADParameterPreparationService parameterPreparations,
            IMADResultPreparationService resultPreparations,
            IFeedbackFactory feedbackFactory,
            IFeedbackService feedbackService,
            IAutoDesignService legacyRouting,
            Engine.Adapter.Interfaces.Services.IAutoDesignService routing)
        {
            Services = services;
            ResultFactory = resultFactory;
            ParameterPreparationService = parameterPreparations;
            ResultPreparationService = resultPreparations;
            FeedbackFactory = feedbackFactory;
            FeedbackService = feedbackService;
            LegacyRoutingService = legacyRouting;
            RoutingService = routing;
        }

        /// <inheritdoc />
        public IAutoDesignService LegacyRoutingService { get; }
        /// <inheritdoc />
        public Engine.Adapter.Interfaces.Services.IAutoDesignService RoutingService { get; }
        /// <summary>
        /// Provides all the required AppServices.
        /// </summary>
        protected IAppServices Services { get; }
        /// <summary>
        /// Generates instances of <see cref="IMADResult"/>.
        /// </summary>
        private MADResultFactory ResultFactory { get; }
        /// <summary>
        /// A preparation service for <see cref="IMADParameter"/> instances.
        /// </summary>
        private IMADParameterPreparationService ParameterPreparationService { get; }
        /// <summary>
        /// A preparation service for <see cref="IMADResult"/> instances.
        /// </summary>
        private IMADResultPreparationService ResultPreparationService { get; }
        /// <summary>
        /// Generates instances of <see cref="Feedback"/> which can be send to the feedback backend.
        /// </summary>
        private IFeedbackFactory FeedbackFactory { get; }
        /// <summary>
        /// Provides methods for exchange operations with the feedback backend.
        /// </summary>
        private IFeedbackService FeedbackService { get; set; }

        /// <inheritdoc cref="IAutomaticDesignRouter.RunRouting"/>
        /// <remarks>
        /// <inheritdoc cref="IAutomaticDesignRouter.RunRouting" path="/remarks"/>
        /// </remarks>
        public async Task<string> RunRoutingSerializedAsync(string parameterJson) {
            // The synchronous routing runs on a pool thread. Culture changes made during the run
            // apply to that thread.
            return await Task.Run(() => RunRoutingSerialized(parameterJson));
        }

        /// <inheritdoc cref="IAutomaticDesignRouter.RunRouting"/>
        /// <remarks>
        /// <inheritdoc cref="IAutomaticDesignRouter.RunRouting" path="/remarks"/>
        /// </remarks>
        public string RunRoutingSerialized(string parameterJson) {
            // This is the last fallback for the serialized entry point. Any exception, including a
            // type load failure, is still turned into a JSON error result rather than thrown.
            try
            {
                return RunRoutingSerializedInternal(parameterJson);
            }
            catch (TypeLoadException ex)
            {
                return ex.ToJsonSerializedMADResult();
            }
            catch (Exception ex)
            {
                return ex.ToJsonSerializedMADResult();
            }
        }

        private string RunRoutingSerializedInternal(string parameterJson) {
            try
            {
                Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_ROUTING_REQUESTED_SERIALIZED);
                // Both null and empty JSON are reported as a missing parameter before
                // deserialization is tried.
                if (string.IsNullOrEmpty(parameterJson))
                {
                    return ResultFactory.CreateErrorResultJSON(ErrorCode.PARAMETER_MISSING);
                }

                // A deserializer that returns null without throwing is also treated as a failed
                // deserialization.
                if (!TryDeserializeMADParameter(parameterJson, out IMADParameter parameter) || parameter == null)
                {
                    return ResultFactory.CreateErrorResultJSON(ErrorCode.PARAMETER_DESERIALIZATION_FAILED);
                }

                IMADResult result = RunRouting(parameter);
                if (result == null)
                {
                    ResultFactory.CreateErrorResultJSON(ErrorCode.OPERATION_FAILED);
                }

                if (!TrySerializeMADResult(result, out string serializedResult))
                {
                    return ResultFactory.CreateErrorResultJSON(ErrorCode.RESULT_SERIALIZATION_FAILED);
                }

                return serializedResult;
            }
            catch (MADException madException)
            {
                Services.ErrorHandler.HandleException(madException);
                return ResultFactory.CreateErrorResultJSON(madException);
            }
            catch (Exception exception)
            {
                // Exceptions that implement IMADException without deriving from MADException keep
                // their own error details. All other exceptions are wrapped as a fatal API logic
                // error.
                if (exception is IMADException madException)
                {
                    Services.ErrorHandler.HandleException(madException);
                    return ResultFactory.CreateErrorResultJSON(madException);
                }

                const ErrorCode errorCode = ErrorCode.FATAL_ERROR_IN_API_LOGIC;
                var ex = Services.ExceptionFactory.Create(ErrorLevel.Error, errorCode, Services.Resources.GetTextResource(errorCode), Services.Resources.GetDeveloperMessage(errorCode), exception);
                Services.ErrorHandler.HandleException(ex);
                return ResultFactory.CreateErrorResultJSON(ex);
            }
        }

        /// <inheritdoc cref="IAutomaticDesignRouter.RunRouting"/>
        /// <remarks>
        /// <inheritdoc cref="IAutomaticDesignRouter.RunRouting" path="/remarks"/>
        /// </remarks>
        public async Task<IMADResult> RunRoutingAsync(IMADParameter parameter) {
            // The synchronous routing runs on a pool thread. Culture changes made during the run
            // apply to that thread.
            return await Task.Run(() => RunRouting(parameter));
        }

        /// <inheritdoc cref="IAutomaticDesignRouter.RunRouting"/>
        /// <remarks>
        /// <inheritdoc cref="IAutomaticDesignRouter.RunRouting" path="/remarks"/>
        /// </remarks>
        public IMADResult RunRouting(IMADParameter parameter)
        {
            MADParameter parameterClone = null;
            IMADResult result = null;

            try
            {
                try
                {
                    Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_ROUTING_REQUESTED);

                    if (parameter == null)
                    {
                        return ResultFactory.CreateErrorResult(ErrorCode.PARAMETER_MISSING);
                    }

                    // Everything after this point works on a clone, so the caller's parameter
                    // object is not changed by metadata filling, preparation or routing.
                    var clonedParameter = parameter.MADClone();
                    parameter = clonedParameter;
                    clonedParameter?.FillMissingMetaData();
                    // This second clone is taken after metadata is filled but before preparation,
                    // so the parameter feedback sends the state as validated, not as changed by
                    // preparation or routing.
                    parameterClone = clonedParameter.MADClone();
                    // The culture setting is disposed when this inner try block exits, which is
                    // before the finally block sends telemetry and feedback.
                    using var cultureSetting = new CultureSettings(parameter?.Options?.Culture?.Name);
                    LogLocalizationInformation(cultureSetting);

                    if (!TryValidateMADParameter(parameter, out List<ValidationError> parameterValidationErrors))
                    {
                        result = ResultFactory.CreateErrorResult(ErrorCode.PARAMETER_VALIDATION_FAILED);
                        return result;
                    }

                    // Only errors of severity Error or higher stop the run here. Warnings let
                    // routing continue and are attached to the result further down.
                    if (parameterValidationErrors != null)
                    {
                        if (parameterValidationErrors.Count(ve => ve.Severity >= ValidationErrorSeverity.Error) > 0)
                        {
                            result = ResultFactory.CreateErrorResult(ErrorCode.PARAMETER_INVALID, parameterValidationErrors);
                            return result;
                        }
                    }

                    if (!TryPrepareMADParameter(parameter))
                    {
                        // Parameter validation errors, which at this point can only be warnings,
                        // are passed into every later error result so they are not lost when a
                        // later step fails.
                        result = ResultFactory.CreateErrorResult(ErrorCode.PARAMETER_PREPARATION_FAILED, parameterValidationErrors);
                        return result;
                    }

                    if (!TryRoute(parameter, out result))
                    {
                        result = ResultFactory.CreateErrorResult(ErrorCode.OPERATION_FAILED, parameterValidationErrors);
                        return result;
                    }

                    if (!TryPrepareMADResult(result, parameter))
                    {
                        result = ResultFactory.CreateErrorResult(ErrorCode.RESULT_PREPARATION_FAILED, parameterValidationErrors);
                        return result;
                    }

                    if (!TryValidateMADResult(result, out List<ValidationError> resultValidationErrors))
                    {
                        result = ResultFactory.CreateErrorResult(ErrorCode.RESULT_VALIDATION_FAILED, parameterValidationErrors);
                        return result;
                    }

                    // Validation errors are merged only when at least one list has entries, which
                    // saves a copy of the result's error list on a clean run.
                    if ((parameterValidationErrors != null && parameterValidationErrors.Count > 0) || (resultValidationErrors != null && resultValidationErrors.Count > 0))
                    {
                        TryUpdateValidationErrors(result, resultValidationErrors, parameterValidationErrors);
                    }

                    return result;
                }
                catch (MADException madException)
                {
                    Services.ErrorHandler.HandleException(madException);
                    result = ResultFactory.CreateErrorResult(madException);
                    return result;
                }
                catch (Exception exception)
                {
                    // Exceptions that implement IMADException without deriving from MADException
                    // keep their own error details. All other exceptions are wrapped as a fatal
                    // API logic error.
                    if (exception is IMADException madException)
                    {
                        Services.ErrorHandler.HandleException(madException);
                        result = ResultFactory.CreateErrorResult(madException);
                        return result;
                    }

                    const ErrorCode errorCode = ErrorCode.FATAL_ERROR_IN_API_LOGIC;
                    var ex = Services.ExceptionFactory.Create(ErrorLevel.Error, errorCode, Services.Resources.GetTextResource(errorCode), Services.Resources.GetDeveloperMessage(errorCode), exception);
                    Services.ErrorHandler.HandleException(ex);
                    result = ResultFactory.CreateErrorResult(ex);
                    return result;
                }
                finally
                {
                    // This runs on every exit path, including parameter errors and caught
                    // exceptions, so error results also get their missing metadata filled from the
                    // parameter before they are returned and reported.
                    if (result is MADResult madr)
                    {
                        if (parameter is MADParameter mp)
                        {
                            madr.FillMissingMetaData(mp);
                        }
                    }
                    // The clone was taken before routing, so it has no end time yet. Copying the
                    // result's end time here lets the parameter feedback carry the same end time
                    // as the result feedback.
                    if (parameterClone?.MetaData != null && result?.MetaData != null)
                    {
                        parameterClone.MetaData.EndTime = result.MetaData.EndTime;
                    }
                    // These tasks are discarded and never awaited, so the caller gets its result
                    // without waiting for telemetry or feedback. Each Try wrapper catches and logs
                    // its own exceptions, so a failed send never reaches the caller.
                    _ = TrySendFeatureTelemetryAsync(parameter, result);
                    _ = TrySendValidationErrorTelemetryAsync(parameter, result);
                    _ = TrySendFeedbackAsync(parameterClone);
                    _ = TrySendFeedbackAsync(result);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the localization information for the requested run.
        /// </summary>
        /// <param name="cultureSetting">The <see cref="CultureSettings"/> instance containing the information.</param>
        protected void LogLocalizationInformation(CultureSettings cultureSetting)
        {
            // A localization failure is only logged, and the run goes on under whatever culture is
            // active.
            if (cultureSetting.LocalizationFailed)
            {
                var exception = Services.ExceptionFactory.Create(ErrorLevel.Error, ErrorCode.LOCALIZATION_FAILED, "Localization failed unexpectedly", cultureSetting.SetLanguageException);
                Services.Logger.LogException(exception);
            }
            else
            {
                Services.Logger.LogMessage($"Successfully set the thread culture to '{cultureSetting.ActiveCulture}' from '{cultureSetting.PreviousCulture}'.");
            }
        }

        /// <summary>
        /// Tries to deserialize a <see cref="MADParameter"/> from the given JSON.
        /// </summary>
        /// <param name="json">The JSON to be deserialized.</param>
        /// <param name="parameter">If deserialization was successful the result, else maybe null.</param>
        /// <returns>True if deserialization was successful, false otherwise.</returns>
        protected bool TryDeserializeMADParameter(string json, out IMADParameter parameter)
        {
            try
            {
                parameter = DeserializeMADParameter(json);
                // A JSON that deserializes to null returns false, with no exception logged.
                return parameter != null;
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Error, ErrorCode.PARAMETER_DESERIALIZATION_FAILED, exception);
                parameter = null;
                return false;
            }
        }

        /// <summary>
        /// Deserializes the given JSON and returns a <see cref="MADParameter"/> instance.
        /// </summary>
        /// <param name="json">The JSON to be deserialized.</param>
        /// <returns>A new deserialized instance of <see cref="MADParameter"/>.</returns>
        protected IMADParameter DeserializeMADParameter(string json)
        {
            Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_ROUTING_REQUESTED_SERIALIZED);

            if (!string.IsNullOrEmpty(json))
            {
                return SerializationUtils.DeserializeFromJSONUsingDataContracts<MADParameter>(json);
            }

            // Null or empty JSON throws here, and the Try wrapper turns that into false.
            throw new ArgumentNullException(nameof(json));
        }

        /// <summary>
        /// Tries to run <see cref="ValidateMADParameter(IMADParameter)"/>.
        /// </summary>
        /// <param name="parameter">The parameter container to validate.</param>
        /// <param name="validationErrors">Found validation errors.</param>
        /// <returns>True if the method call succeeds, false otherwise.</returns>
        protected bool TryValidateMADParameter(IMADParameter parameter, out List<ValidationError> validationErrors)
        {
            try
            {
                validationErrors = ValidateMADParameter(parameter);
                return true;
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Error, ErrorCode.PARAMETER_VALIDATION_FAILED, exception);
                validationErrors = null;
                return false;
            }
        }

        /// <summary>
        /// Validates the given <see cref="IMADParameter"/>.
        /// </summary>
        /// <param name="parameter">The <see cref="IMADParameter"/> to be validated.</param>
        /// <returns>A list of <see cref="ValidationError"/> occured during validation.</returns>
        protected List<ValidationError> ValidateMADParameter(IMADParameter parameter)
        {
            Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_PARAMETER_VALIDATION);

            var validationResults = new ValidationResultSet();
            try
            {
                var validationContext = ValidationContextFactory.CreateContext(parameter);
                var parameterValidator = new MADParameterValidator(validationContext);
                validationResults.AddRange(parameterValidator.Validate(parameter));
            }
            catch (ArgumentOutOfRangeException aoore)
            {
                // An out of range argument keeps the results gathered so far and adds one error
                // named after the parameter. Any other exception below throws those results away
                // and returns a single error.
                validationResults.Add(ValidationResult.CreateByBoolean(false, ValidationResultCode.UnknownValidationError, aoore.ParamName));
            }
            catch (Exception ex)
            {
                return new List<ValidationError>{
                    new ValidationError{
                        Context = $"Unknown validation error",
                        Description = ex.Message,
                        Severity = ValidationErrorSeverity.Error
                    }
                };
            }

            // Every result that is not a success becomes an error. TreatAsWarning lowers it to
            // Warning severity, so it does not block routing.
            return validationResults.Where(vr => vr.Code != ValidationResultCode.Success).Select(failed => new ValidationError
            {
                Context = failed.Context,
                Description = failed.Message,
                Severity = (failed.TreatAsWarning ? ValidationErrorSeverity.Warning : ValidationErrorSeverity.Error)
            }).ToList();
        }

        /// <summary>
        /// Tries to prepare the given <see cref="IMADParameter"/>.
        /// </summary>
        /// <param name="parameter">The <see cref="IMADParameter"/> to be prepared.</param>
        /// <returns>True if the preparation returns no errors, false otherwise.</returns>
        protected bool TryPrepareMADParameter(IMADParameter parameter)
        {
            try
            {
                PrepareParameters(parameter);
                return true;
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Error, ErrorCode.PARAMETER_PREPARATION_FAILED, exception);
                return false;
            }
        }

        /// <summary>
        /// Prepares the given <see cref="IMADParameter"/>.
        /// </summary>
        /// <param name="parameter">The <see cref="IMADParameter"/> to be prepared.</param>
        protected void PrepareParameters(IMADParameter parameter)
        {
            Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_PARAMETER_PREPARATION);
            ParameterPreparationService.Prepare(parameter);
        }

        /// <summary>
        /// Tries to prepare the given <see cref="IMADResult"/>.
        /// </summary>
        /// <param name="result">The <see cref="IMADResult"/> to be prepared.</param>
        /// <param name="parameter">The parameter of result.</param>
        /// <returns>True if the preparation returns no errors, false otherwise.</returns>
        private bool TryPrepareMADResult(IMADResult result, IMADParameter parameter)
        {
            try
            {
                PrepareResults(result, parameter);
                return true;
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Error, ErrorCode.RESULT_PREPARATION_FAILED, exception);
                return false;
            }
        }

        /// <summary>
        /// Prepares the given <see cref="IMADResult"/>.
        /// </summary>
        /// <param name="result">The <see cref="IMADResult"/> to be prepared.</param>
        /// <param name="parameter">The parameter of result.</param>
        protected void PrepareResults(IMADResult result, IMADParameter parameter)
        {
            Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_RESULT_PREPARATION);
            ResultPreparationService.Prepare(result, parameter);
        }

        /// <summary>
        /// Tries to run <see cref="ValidateMADResult(IMADResult)"/>.
        /// </summary>
        /// <param name="result">The <see cref="IMADResult"/> to validate.</param>
        /// <param name="validationErrors">Found validation errors.</param>
        /// <returns>True if the method call succeeds, false otherwise.</returns>
        protected bool TryValidateMADResult(IMADResult result, out List<ValidationError> validationErrors)
        {
            try
            {
                validationErrors = ValidateMADResult(result);
                return true;
            }
            catch (Exception exception)
            {
                // A failure of result validation is logged only as a warning. The caller still
                // turns it into a RESULT_VALIDATION_FAILED result.
                Services.Logger.LogException(ErrorLevel.Warning, ErrorCode.RESULT_VALIDATION_FAILED, exception);
                validationErrors = null;
                return false;
            }
        }

        /// <summary>
        /// Validates the given <see cref="IMADResult"/>.
        /// </summary>
        /// <param name="result">The <see cref="IMADResult"/> to be validated.</param>
        /// <returns>A list of <see cref="ValidationError"/> occured during validation.</returns>
        protected List<ValidationError> ValidateMADResult(IMADResult result)
        {
            Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_RESULT_VALIDATION);

            var validationResults = new ValidationResultSet();
            try
            {
                var validationContext = ValidationContextFactory.CreateContext(result);
                var resultValidator = new MADResultValidator(validationContext);
                validationResults.AddRange(resultValidator.Validate(result));
            }
            catch (ArgumentOutOfRangeException aoore)
            {
                // Here the results gathered so far are kept and one error named after the
                // parameter is added. Other exceptions return a single error in their place.
                validationResults.Add(ValidationResult.CreateByBoolean(false, ValidationResultCode.UnknownValidationError, aoore.ParamName));
            }
            catch (Exception ex)
            {
                return new List<ValidationError>{
                    new ValidationError{
                        Context = $"Unknown validation error",
                        Description = ex.Message,
                        Severity = ValidationErrorSeverity.Error
                    }
                };
            }

            // Every result that is not a success is reported. Results marked TreatAsWarning become
            // warnings.
            return validationResults.Where(vr => vr.Code != ValidationResultCode.Success).Select(failed => new ValidationError
            {
                Context = failed.Context,
                Description = failed.Message,
                Severity = (failed.TreatAsWarning ? ValidationErrorSeverity.Warning : ValidationErrorSeverity.Error)
            }).ToList();
        }

        /// <summary>
        /// Tries to attach the given validation errors to the current <see cref="IMADResult"/>.
        /// </summary>
        /// <param name="result">The <see cref="IMADResult"/> to be updated.</param>
        /// <param name="resultValidationErrors">Validation errors of the result.</param>
        /// <param name="parameterValidationErrors">Validation errors of the parameter.</param>
        /// <returns>True if <see cref="UpdateValidationErrors"/> executes without any <see cref="Exception"/> occuring, false otherwise.</returns>
        protected bool TryUpdateValidationErrors(IMADResult result, List<ValidationError> resultValidationErrors, List<ValidationError> parameterValidationErrors)
        {
            try
            {
                UpdateValidationErrors(result, resultValidationErrors, parameterValidationErrors);
                return true;
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Warning, ErrorCode.VALIDATION_ERROR_UPDATE_FAILED, exception);
                return false;
            }
        }

        /// <summary>
        /// Attaches the given validation errors to the current <see cref="IMADResult"/>.
        /// </summary>
        /// <param name="result">The <see cref="IMADResult"/> to be updated.</param>
        /// <param name="resultValidationErrors">Validation errors of the result.</param>
        /// <param name="parameterValidationErrors">Validation errors of the parameter.</param>
        /// <exception cref="ArgumentNullException">If the given result is null.</exception>
        /// <exception cref="ArgumentException">If <see cref="IMADResult"/> was not created by this component.</exception>
        protected void UpdateValidationErrors(IMADResult result, List<ValidationError> resultValidationErrors, List<ValidationError> parameterValidationErrors)
        {
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }
            // Only the concrete MADResult has a settable error list. A result of any other type
            // makes this throw, and the Try wrapper logs that as a warning.
            if (!(result is MADResult madResult))
            {
                throw new ArgumentException($"Unable to set the validation errors. The given MAD result was not derived from {nameof(MADResult)}.");
            }
            var errorList = madResult.ValidationErrors != null ? madResult.ValidationErrors.ToList() : new List<ValidationError>();
            if (parameterValidationErrors != null)
            {
                // Parameter errors already on the result, for example ones added by the engine,
                // are skipped. Result validation errors are appended without this check.
                errorList.AddRange(parameterValidationErrors.Where(pve => !errorList.Contains(pve)));
            }
            if (resultValidationErrors != null)
            {
                errorList.AddRange(resultValidationErrors);
            }
            madResult.ValidationErrors = errorList;
        }

        /// <summary>
        /// Tries to run <see cref="Route"/>.
        /// </summary>
        /// <param name="parameter">The parameter container that have to be preprocessed.</param>
        /// <param name="result">The routing result.</param>
        /// <returns>True if the routing process succeeds, false otherwise.</returns>
        protected bool TryRoute(IMADParameter parameter, out IMADResult result)
        {
            try
            {
                result = Route(parameter);
                // Metadata is filled right after routing so that result preparation and validation
                // already see complete metadata. It is filled again in the finally block of
                // RunRouting for results created later.
                if (result is MADResult madr)
                {
                    if (parameter is MADParameter mp)
                    {
                        madr.FillMissingMetaData(mp);
                    }
                }
                // A null result from the engine counts as a failure, just as an exception does.
                return result != null;
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Error, ErrorCode.ROUTING_FAILED, exception);
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Starts the actual routing process using the given <see cref="IMADParameter"/> instance.
        /// </summary>
        /// <param name="parameter">The parameter container that have to be preprocessed.</param>
        /// <returns>An instance of <see cref="IMADResult"/>.</returns>
        protected IMADResult Route(IMADParameter parameter)
        {
            Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_ACTUAL_ROUTING);
            // Generation 1 selects the legacy engine and generation 2 the newer one. Any other
            // value throws, which TryRoute turns into an OPERATION_FAILED result.
            var routingMode = parameter.Options.DesignDomain.GetEngineGeneration();

            switch (routingMode)
            {
                case 1:
                    return LegacyRoutingService.Solve(parameter);
                case 2:
                    return RoutingService.Solve(parameter);
                default:
                    throw new NotSupportedException("No engine available!");
            }
        }

        /// <summary>
        /// Tries to serialize the given <see cref="IMADResult"/> into a JSON string.
        /// </summary>
        /// <param name="result">The <see cref="IMADResult"/> instance to be serialized.</param>
        /// <param name="json">A JSON string if successful.</param>
        /// <returns>True if serialization was successful, false otherwise.</returns>
        protected bool TrySerializeMADResult(IMADResult result, out string json)
        {
            try
            {
                json = SerializeMADResult(result);
                // An empty serialization output counts as a failure, so the caller returns a
                // serialization error instead of an empty string.
                return !string.IsNullOrEmpty(json);
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Error, ErrorCode.RESULT_SERIALIZATION_FAILED, "Serialization of result failed.", exception);
                json = null;
                return false;
            }
        }

        /// <summary>
        /// Serializes the given <see cref="IMADResult"/> into a JSON string.
        /// </summary>
        /// <param name="result">The <see cref="IMADResult"/> instance to be serialized.</param>
        /// <returns>A JSON string.</returns>
        protected string SerializeMADResult(IMADResult result)
        {
            Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_RESULT_SERIALIZATION);

            if (result != null)
            {
                return SerializationUtils.SerializeToJSONUsingDataContracts(result);
            }

            // A null result throws here, and TrySerializeMADResult turns that into false.
            throw new ArgumentNullException(nameof(result));
        }

        /// <summary>
        /// Tries to create a <see cref="Feedback"/> instance and send it using <see cref="SendFeedbackAsync(IMADParameter)"/>.
        /// </summary>
        /// <param name="parameter">The <see cref="IMADParameter"/> which is the base for <see cref="SendFeedbackAsync(IMADParameter)"/>.</param>
        /// <returns>True if the feedback was send successfully, false otherwise.</returns>
        protected async Task<bool> TrySendFeedbackAsync(IMADParameter parameter)
        {
            try
            {
                await SendFeedbackAsync(parameter);
                return true;
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Warning, ErrorCode.PARAMETER_FEEDBACK_FAILED, exception);
                return false;
            }
        }

        /// <summary>
        /// Creates a <see cref="Feedback"/> instance and sends it.
        /// </summary>
        /// <param name="parameter">The <see cref="IMADParameter"/> which is the base for <see cref="IFeedbackFactory.Create(IMADParameter)"/>.</param>
        protected async Task SendFeedbackAsync(IMADParameter parameter)
        {
            Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_PARAMETER_FEEDBACK);
            var feedback = FeedbackFactory.Create(parameter);
            await FeedbackService.SendFeedbackAsync(feedback);
        }

        /// <summary>
        /// Tries to create a <see cref="Feedback"/> instance and send it using <see cref="SendFeedbackAsync(IMADResult)"/>.
        /// </summary>
        /// <param name="result">The <see cref="IMADResult"/> which is the base for <see cref="SendFeedbackAsync(IMADResult)"/>.</param>
        /// <returns>True if the feedback was send successfully, false otherwise.</returns>
        protected async Task<bool> TrySendFeedbackAsync(IMADResult result)
        {
            try
            {
                await SendFeedbackAsync(result);
                return true;
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Warning, ErrorCode.RESULT_FEEDBACK_FAILED, exception);
                return false;
            }
        }

        /// <summary>
        /// Creates a <see cref="Feedback"/> instance and sends it.
        /// </summary>
        /// <param name="result">The <see cref="IMADResult"/> which is the base for <see cref="IFeedbackFactory.Create(IMADResult)"/>.</param>
        protected async Task SendFeedbackAsync(IMADResult result)
        {
            Services.Logger.LogMessage(MessageCode.MAIN_LOGIC_RESULT_FEEDBACK);
            var feedback = FeedbackFactory.Create(result);
            await FeedbackService.SendFeedbackAsync(feedback);
        }

        protected async Task<bool> TrySendFeatureTelemetryAsync(IMADParameter parameter, IMADResult result)
        {
            try
            {
                await SendFeatureTelemetryAsync(parameter, result);
                return true;
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Warning, ErrorCode.TELEMETRY_SEND_FAILED, exception);
                return false;
            }
        }

        protected async Task SendFeatureTelemetryAsync(IMADParameter parameter, IMADResult result)
        {
            // Missing options or metadata fall back to default values, and the culture falls back
            // to the runtime's current culture.
            Services.Logger.LogMessage(MessageCode.TELEMETRY_SEND);
            var arg = new MADFeatureTelemetryArgs
            {
                Timestamp = DateTime.UtcNow,
                Key = FeatureKey.AutoRoute.ToString(),
                FeedbackLinkId = parameter.Id,
                Mode = (parameter?.Options?.ViewerMode).GetValueOrDefault().ToString(),
                ErrorCode = result?.Error?.ErrorCode,
                Success = (result?.MetaData?.Success).GetValueOrDefault(),
                Result = (result?.MetaData?.Result).GetValueOrDefault().ToString(),
                Domain = (result?.MetaData?.DesignDomain).GetValueOrDefault().ToString(),
                StartTime = parameter?.MetaData?.StartTime,
                EndTime = result?.MetaData?.EndTime,
                Duration = parameter?.MetaData?.Duration,
                Culture = parameter?.Options?.Culture?.Name ?? Services.Runtime.CurrentCulture.Name,
            };
            await Services.Telemetry.SendFeatureTelemetryAsync(arg);
        }

        protected async Task<bool> TrySendValidationErrorTelemetryAsync(IMADParameter parameter, IMADResult result)
        {
            try
            {
                // With no validation errors, nothing is sent and false is returned, so false here
                // does not always mean a failure.
                if (result?.ValidationErrors == null || !result.ValidationErrors.Any())
                {
                    return false;
                }
                await SendValidationErrorTelemetryAsync(parameter, result);
                return true;
            }
            catch (Exception exception)
            {
                Services.Logger.LogException(ErrorLevel.Warning, ErrorCode.TELEMETRY_SEND_FAILED, exception);
                return false;
            }
        }

        protected async Task SendValidationErrorTelemetryAsync(IMADParameter parameter, IMADResult result)
        {
            if (result?.ValidationErrors == null || !result.ValidationErrors.Any())
            {
                // The Try wrapper already returns early on an empty list. This check makes the
                // method throw when it is called directly without errors.
                throw new NullReferenceException("result.ValidationErrors");
            }

            // Each error becomes "Severity: 'Description'", and identical messages are counted.
            // For example, two "Error: 'x'" and one "Warning: 'y'" are joined as "Error: 'x' (2);
            // Warning: 'y' (1)".
            var messages = result.ValidationErrors.ToList().ConvertAll(ve => $"{ve.Severity}: '{ve.Description}'");
            messages.RemoveAll(msg => string.IsNullOrEmpty(msg));
            var messageCounts = new Dictionary<string, int>();
            foreach (var message in messages)
            {
                messageCounts[message] = messageCounts.ContainsKey(message) ? messageCounts[message] + 1 : 1;
            }
            var niceMessage = string.Join("; ", messageCounts.ToList().ConvertAll(pair => $"{pair.Key} ({pair.Value})"));

            // The telemetry level comes from the highest severity among all the validation errors.
            var lvl = result.ValidationErrors.Max(ve => ve.Severity).ToErrorLevel();
            // When the result has solutions, routing got as far as producing output, so the errors
            // are reported as result validation errors. Otherwise they are reported as parameter
            // validation errors.
            var errCode = result.Solutions != null && result.Solutions.Any() ? ErrorCode.RESULT_VALIDATION_FAILED : ErrorCode.PARAMETER_VALIDATION_FAILED;
            // The full details keep each error's context, which is left out of the counted summary
            // message.
            var details = string.Join("\t\n", result.ValidationErrors.ToList().ConvertAll(ve => $"({ve.Severity}) {ve.Description}, {ve.Context}"));
            var ex = Services.ExceptionFactory.Create(lvl, errCode, details, null);

            Services.Logger.LogMessage(MessageCode.TELEMETRY_SEND);
            var arg = new MADErrorTelemetryArgs
            {
                Timestamp = DateTime.UtcNow,
                Key = FeatureKey.AutoRoute.ToString(),
                FeedbackLinkId = result.Id,
                Level = ex.Level,
                ErrorCode = ex.ErrorCode,
                Domain = (result?.MetaData?.DesignDomain).GetValueOrDefault().ToString(),
                Culture = parameter?.Options?.Culture?.Name ?? Services.Runtime.CurrentCulture.Name,
                Message = niceMessage,
                Exception = ex,
                FriendlyMessage = ex.FriendlyMessage,
                WasShownToUser = false,
                IsHandled = false,
                ForceSend = true
            };
            await Services.Telemetry.SendErrorTelemetryAsync(arg);
        }
    }
}
