/*
 * Registry settings that are all off: both string values return null and every flag is false. With
 * this implementation injected, IsFeedbackEnabled and IsTelemetryEnabled are always false.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
#pragma warning disable CS1591
namespace BelviLix.AutoDesign.Common.Services.Configuration
{
    internal class RegistryService : IRegistryService
    {
        public string UserId => null;
        public string ConfigUrl => null;
        public bool FeedbackEnabled => false;
        public bool TelemetryEnabled => false;
        public bool FeedbackSavingEnabled => false;
    }
}
#pragma warning restore CS1591
