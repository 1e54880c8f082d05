/*
 * Deployment targets. Telemetry configuration reports its environment as one of these.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum CloudEnvironment
    {
        Unknown,
        Local,
        Development,
        QA,
        Production,
        AzureChina,
    }
}
