/*
 * Operating system details: name, platform id, version, service pack and culture.
 */
using System;
using System.Globalization;

namespace BelviLix.AutoDesign.Common.Interfaces.Models
{
    public interface IOSInfo
    {
        string Name { get; }
        string PlatformID { get; }
        Version Version { get; }
        string ServicePack { get; }
        CultureInfo Culture { get; }
    }
}
