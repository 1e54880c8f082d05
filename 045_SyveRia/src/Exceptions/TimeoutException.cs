namespace SyveRia.Exceptions
{
    /// <summary>
    /// An exception that is thrown if an action has timed out. 
    /// </summary>
    public class TimeoutException : SyveRiaException
    {
        /// <summary>
        /// The amount of time expired.
        /// </summary>
        public double MaxTimeMs { get; private set; }

        /// <inheritdoc />
        public TimeoutException(double maxTimeMs) : base()
        {
            // Holds the configured limit that was exceeded, not the time actually spent.
            MaxTimeMs = maxTimeMs;
        }
    }
}
