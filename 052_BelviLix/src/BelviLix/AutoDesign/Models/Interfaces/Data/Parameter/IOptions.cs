/*
 * Run settings for a design request: culture, country, viewer setup, route options and
 * preferences, and a routing timeout, plus the ML members inherited from IMLOptions.
 */
using System.Globalization;
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Parameter
{
    public interface IOptions : IMLOptions
    {
        CultureInfo Culture { get; }
        string CountryCode { get; }
        DesignDomain DesignDomain { get; }
        ViewerMode ViewerMode { get; }
        string ViewerTitle { get; }
        IRouteOptions RouteOptions { get; }
        IRoutePreferences RoutePreferences { get; }
        int RoutingTimeoutMs { get; }
    }
}
