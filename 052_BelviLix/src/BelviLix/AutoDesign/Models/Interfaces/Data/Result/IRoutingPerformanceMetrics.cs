/*
 * Timing data as a mutable list of (string, long) tuples, pairing a name with a total.
 */
using System;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IRoutingPerformanceMetrics
    {
        List<ValueTuple<string, long>> MethodInvocationTotalTimes { get; }
    }
}
