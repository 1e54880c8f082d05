/*
 * Read-only view of a request's metadata: its id, its token, and its request, start and end times
 * with a duration.
 */
using System;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Parameter
{
    public interface IParameterMetaData
    {
        string Id { get; }
        string Token { get; }
        DateTime? RequestTime { get; }
        DateTime? StartTime { get; }
        DateTime? EndTime { get; }
        TimeSpan Duration { get; }
    }
}
