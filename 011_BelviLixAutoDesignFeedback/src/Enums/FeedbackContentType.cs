namespace BelviLix.AutoDesign.Feedback.Enums  
{
    /// <summary>
    /// Feedback parameter/result content type from which content is formed
    /// </summary>
    public enum FeedbackContentType
    {
        /// <summary>
        /// Zero is the value of an unset field.
        /// </summary>
        None = 0,
        MADParameter,
        MADResult,
        MADUserActions
    }
}
