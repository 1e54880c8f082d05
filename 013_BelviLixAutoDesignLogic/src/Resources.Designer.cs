namespace BelviLix.AutoDesign.Logic
{
    /// <summary>
    /// The Logic module's texts, read from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("BelviLix.AutoDesign.Logic.Resources", typeof(Resources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ErrorLocalizationFailed => ResourceManager.GetString("ErrorLocalizationFailed", Culture);
        internal static string ErrorOperationFailed => ResourceManager.GetString("ErrorOperationFailed", Culture);
        internal static string ErrorParameterDeserializationFailed => ResourceManager.GetString("ErrorParameterDeserializationFailed", Culture);
        internal static string ErrorParameterFeedbackFailed => ResourceManager.GetString("ErrorParameterFeedbackFailed", Culture);
        internal static string ErrorParameterInvalid => ResourceManager.GetString("ErrorParameterInvalid", Culture);
        internal static string ErrorParameterMissing => ResourceManager.GetString("ErrorParameterMissing", Culture);
        internal static string ErrorParameterPreparationFailed => ResourceManager.GetString("ErrorParameterPreparationFailed", Culture);
        internal static string ErrorParameterValidationFailed => ResourceManager.GetString("ErrorParameterValidationFailed", Culture);
        internal static string ErrorResultFeedbackFailed => ResourceManager.GetString("ErrorResultFeedbackFailed", Culture);
        internal static string ErrorResultPreparationFailed => ResourceManager.GetString("ErrorResultPreparationFailed", Culture);
        internal static string ErrorResultSerializationFailed => ResourceManager.GetString("ErrorResultSerializationFailed", Culture);
        internal static string ErrorResultValidationFailed => ResourceManager.GetString("ErrorResultValidationFailed", Culture);
        internal static string ErrorRoutingFailed => ResourceManager.GetString("ErrorRoutingFailed", Culture);
        internal static string ErrorTelemetrySendFailed => ResourceManager.GetString("ErrorTelemetrySendFailed", Culture);
        internal static string ErrorValidationErrorUpdateFailed => ResourceManager.GetString("ErrorValidationErrorUpdateFailed", Culture);
        internal static string FatalErrorDefault => ResourceManager.GetString("FatalErrorDefault", Culture);
        internal static string InfoDefault => ResourceManager.GetString("InfoDefault", Culture);
        internal static string InfoInitializingModule => ResourceManager.GetString("InfoInitializingModule", Culture);
        internal static string InfoParameterDeserialization => ResourceManager.GetString("InfoParameterDeserialization", Culture);
        internal static string InfoParameterFeedbackSend => ResourceManager.GetString("InfoParameterFeedbackSend", Culture);
        internal static string InfoParameterPreparation => ResourceManager.GetString("InfoParameterPreparation", Culture);
        internal static string InfoParameterSerialization => ResourceManager.GetString("InfoParameterSerialization", Culture);
        internal static string InfoParameterValidation => ResourceManager.GetString("InfoParameterValidation", Culture);
        internal static string InfoResultError => ResourceManager.GetString("InfoResultError", Culture);
        internal static string InfoResultErrorFallback => ResourceManager.GetString("InfoResultErrorFallback", Culture);
        internal static string InfoResultFeedbackSend => ResourceManager.GetString("InfoResultFeedbackSend", Culture);
        internal static string InfoResultPreparation => ResourceManager.GetString("InfoResultPreparation", Culture);
        internal static string InfoResultSerialization => ResourceManager.GetString("InfoResultSerialization", Culture);
        internal static string InfoResultValidation => ResourceManager.GetString("InfoResultValidation", Culture);
        internal static string InfoRoutingRequested => ResourceManager.GetString("InfoRoutingRequested", Culture);
        internal static string InfoRoutingRequestedSerialized => ResourceManager.GetString("InfoRoutingRequestedSerialized", Culture);
        internal static string InfoStartingRouting => ResourceManager.GetString("InfoStartingRouting", Culture);
        internal static string InfoTelemetrySend => ResourceManager.GetString("InfoTelemetrySend", Culture);
    }
}
