/*
 * Reads per-user registry values. Each flag read takes a fallback: true for feedback and
 * telemetry, false for feedback saving.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Services.Configuration
{
    public interface IRegistryService
    {
        string UserId { get; }
        bool ReadFeedbackEnabled(bool defaultValue = true);
        bool ReadTelemetryEnabled(bool defaultValue = true);
        bool ReadFeedbackSavingEnabled(bool defaultValue = false);
        string ConfigUrl { get; }
    }
}
