/*
 * Identifiers for app features, with Unknown as the zero default.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum FeatureKey
    {
        Unknown,
        About,
        Help,
        Settings,
        AutoRoute,
    }
}
