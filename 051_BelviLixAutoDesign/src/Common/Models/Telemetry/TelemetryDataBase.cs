/*
 * Base payload shared by all telemetry data: environment, hashed user id, session, locale, and
 * type and version strings for the app, design app, platform, module and OS.
 */
namespace BelviLix.AutoDesign.Common.Models.Telemetry
{
    internal class TelemetryDataBase
    {
        #region Properties

        public string Environment { get; set; }

        public string BelviLixUserIdHash { get; set; }

        public string FeedbackLinkId { get; set; }

        /// <summary>
        /// The timestamp is kept both as text and as ticks; nothing here keeps the two in sync.
        /// </summary>
        public string Timestamp { get; set; }

        public long TimestampTicks { get; set; }

        public string Language { get; set; }

        public string MarketArea { get; set; }

        public string SessionGuid { get; set; }

        public string AppType { get; set; }
        public string DesignAppType { get; set; }
        public string PlatformType { get; set; }

        public string ModuleVersion { get; set; }
        public string AppVersion { get; set; }
        public string DesignAppVersion { get; set; }
        public string PlatformVersion { get; set; }
        public string OsVersion { get; set; }

        #endregion
    }
}
