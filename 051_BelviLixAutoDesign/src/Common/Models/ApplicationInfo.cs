/*
 * Plain data holder describing an application by its type, title and version through
 * IApplicationInfo; VersionStr exposes the same version as text.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using System;


namespace BelviLix.AutoDesign.Common.Models
{
    internal class ApplicationInfo : IApplicationInfo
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

        public string VersionStr
        {
            get => Version?.ToString();
            // Null clears Version; any other text goes through Version.Parse, so malformed text
            // such as "1.x" throws instead of being stored.
            set => Version = value == null ? null : Version.Parse(value);
        }
    }
}
