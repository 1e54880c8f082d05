/*
 * Event data for shutdown, carrying the exit code and a deadline to finish by.
 */
using System;

namespace BelviLix.AutoDesign.Common.Models.Events
{
    public class ApplicationClosingArgs : EventArgs
    {
        public ApplicationClosingArgs(int exitCode, DateTime deadline)
        {
            ExitCode = exitCode;
            Deadline = deadline;
        }

        public int ExitCode { get; }

        public DateTime Deadline { get; }

        public TimeSpan TimeRemaining
        {
            get
            {
                // The comparison uses UtcNow, so Deadline must be in UTC. A deadline 5 seconds
                // ahead returns about 5 seconds, and a past one returns Zero.
                var now = DateTime.UtcNow;
                if (now >= Deadline)
                {
                    return TimeSpan.Zero;
                }
                return Deadline - now;
            }
        }
    }
}
