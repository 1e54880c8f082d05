/*
 * Runtime facts for the session: build configuration, the current and related applications,
 * operating system, cultures and region, session ids, user id and its hash, and a temp path. It
 * also carries the application-closing notification.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Models.Events;
using System;
using System.Globalization;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IRuntimeService
    {
        BuildConfigurationType BuildConfiguration { get; }
        IApplicationInfo CurrentApp { get; }

        IApplicationInfo MADAPI { get; }
        IApplicationInfo DesignApp { get; }
        IApplicationInfo PlatformApp { get; }
        IOSInfo OperatingSystem { get; }
        CultureInfo WindowsCulture { get; }
        CultureInfo CurrentCulture { get; }
        RegionInfo CurrentRegion { get; }

        /// <summary>
        /// Each GUID is also offered as a string.
        /// </summary>
        Guid SessionGuid { get; }
        string SessionGuidStr { get; }
        Guid DesignAppSessionGuid { get; }
        string DesignAppSessionGuidStr { get; }

        string BelviLixUserId { get; }
        string BelviLixUserIdHash { get; }
        string TempPath { get; }

        /// <summary>
        /// Matches the closing event's signature, so it can be wired up as a handler.
        /// </summary>
        void AppClosing(object sender, ApplicationClosingArgs args);
        event ApplicationClosingHandler OnApplicationClosing;
    }

    public delegate void ApplicationClosingHandler(object sender, ApplicationClosingArgs args);
}
