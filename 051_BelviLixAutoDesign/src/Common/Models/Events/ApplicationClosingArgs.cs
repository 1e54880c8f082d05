/*
 * Event data for application shutdown, carrying an exit code and a deadline, plus a computed time
 * left before that deadline.
 */
using System;

namespace BelviLix.AutoDesign.Common.Models.Events
{
    internal class ApplicationClosingArgs : EventArgs
    {
        #region Constructors

        public ApplicationClosingArgs(int exitCode, DateTime deadline)
        {
            this.ExitCode = exitCode;
            this.Deadline = deadline;
        }

        #endregion


        #region Properties

        public int ExitCode { get; }

        /// <summary>
        /// TimeRemaining compares this to DateTime.UtcNow without checking Kind, so a deadline
        /// given in local time is misread.
        /// </summary>
        public DateTime Deadline { get; }

        /// <summary>
        ///     Remaining time until closing deadline.
        ///     If the deadline has already passed, <see cref="TimeSpan.Zero"/> will be returned.
        /// </summary>
        public TimeSpan TimeRemaining
        {
            get
            {
                DateTime utcNow = DateTime.UtcNow;

                // Clamping keeps the result non-negative; a deadline five seconds ahead gives
                // about five seconds, one in the past gives zero.
                if (utcNow >= this.Deadline)
                {
                    return TimeSpan.Zero;
                }
                else
                {
                    return (this.Deadline - utcNow);
                }
            }
        }

        #endregion
    }
}
