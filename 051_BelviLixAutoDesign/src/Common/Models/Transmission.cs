/*
 * Tracks one transmission by id, with a UTC start stamped at construction and an optional context;
 * Duration is null unless both ends exist and is never negative.
 */
using System;


namespace BelviLix.AutoDesign.Common.Models
{
    internal class Transmission
    {
        public Transmission(Guid id)
        {
            Id = id;
            Start = DateTime.UtcNow;
        }

        public Guid Id { get; }
        public DateTime? Start { get; }
        public DateTime? End { get; }
        public TimeSpan? Duration => Start == null || End == null ? null : new TimeSpan?(Start.Value < End.Value ? End.Value - Start.Value : TimeSpan.Zero);
        public object Context { get; set; }
    }
}
