/*
 * Read-only view of result metadata, implemented by ResultMetaData. It exposes the enums as enum
 * types, while the data contract carries them as names.
 */
using System;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IResultMetaData
    {
        DesignDomain DesignDomain { get; }
        string CountryCode { get; }
        ICoordinateSystem2D UsedCoordinateSystem2D { get; }
        ResultCode Result { get; }
        bool Success { get; }
        DateTime? StartTime { get; }
        DateTime? EndTime { get; }
        TimeSpan Duration { get; }
        IRoutingPerformanceMetrics PerformanceMetrics { get; }
    }
}
