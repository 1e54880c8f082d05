namespace BelviLix.AutoDesign.Feedback.Enums
{
    /// <summary>
    /// Supported feedback client schemes
    /// </summary>
    public enum FeedbackClientScheme
    {
        /// <summary>
        /// Client scheme undetermined
        /// </summary>
        None = 0,

        /// <summary>
        /// Client scheme HMAC
        /// </summary>
        HMAC,

        /// <summary>
        /// Client scheme Bearer
        /// </summary>
        Bearer
    }
}
