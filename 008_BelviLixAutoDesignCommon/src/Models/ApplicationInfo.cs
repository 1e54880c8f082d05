/*
 * Holds an application's type, title and version; VersionStr exposes the same version as text for
 * string-based use.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using System;

namespace BelviLix.AutoDesign.Common.Models
{
    public class ApplicationInfo : IApplicationInfo
    {
        public ApplicationInfo()
        {
        }

        public ApplicationInfo(AppType type, string title, Version version)
        {
            Type = type;
            Title = title;
            Version = version;
        }

        public AppType Type { get; set; }
        public string Title { get; set; }
        public Version Version { get; set; }
        public string VersionStr {
            get {
                return Version?.ToString();
            }
            set {
                // Setting "2.1.0" parses to Version 2.1.0, null clears Version, and text that
                // Version.Parse cannot read, such as "2", throws.
                Version = value != null ? Version.Parse(value) : null;
            }
        }
    }
}
