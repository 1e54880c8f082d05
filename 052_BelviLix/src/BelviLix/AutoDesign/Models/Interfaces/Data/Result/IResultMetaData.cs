using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IResultMetaData
    {
        DesignDomain DesignDomain { get; }
        ICoordinateSystem2D UsedCoordinateSystem2D { get; }
        System.DateTime? StartTime { get; }
        System.DateTime? EndTime { get; }
        System.TimeSpan Duration { get; }
        string CountryCode { get; }
    }
}
