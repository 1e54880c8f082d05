using System;

namespace BelviLix.AutoDesign.Common.Models
{
    public class Transmission
    {
        /// <summary>
        /// Start is stamped with the UTC time at construction.
        /// </summary>
        public Transmission(Guid id) 
        {
            Id = id;

            Start = DateTime.UtcNow;
        }

        public Guid Id { get; }

        public DateTime? Start { get; }

        /// <summary>
        /// Null until the transfer ends; Duration returns null until then.
        /// </summary>
        public DateTime? End { get; set; }

        public TimeSpan? Duration
        {
            get
            {
                if (Start is null || End is null)
                {
                    return null;
                }

                // A negative span is clamped to zero.
                return Start.Value < End.Value
                    ? End.Value - Start.Value : TimeSpan.Zero;
            }
        }

        public object? Context { get; set; }
    }
}
