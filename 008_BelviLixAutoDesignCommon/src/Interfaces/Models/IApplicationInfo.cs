/*
 * Describes an application by type, title and version, with the version also given as text.
 */
using BelviLix.AutoDesign.Common.Enums;
using System;

namespace BelviLix.AutoDesign.Common.Interfaces.Models
{
    public interface IApplicationInfo
    {
        AppType Type { get; }
        string Title { get; }
        Version Version { get; }
        string VersionStr { get; }
    }
}
