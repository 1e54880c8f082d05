namespace RadiatorConnections.BL.Exceptions
{
    /// <summary>
    /// Thrown when the radiator ordering runs out of its time limit; the router's time-out under
    /// the name the ordering service catches.
    /// </summary>
    public class TimeOutException : SyveRia.Exceptions.TimeoutException
    {
        public TimeOutException(double maxTimeMs) : base(maxTimeMs)
        {
        }
    }
}
