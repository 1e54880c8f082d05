using System.ComponentModel;
using System.Reflection;

namespace LicenseCheckUtils
{
    /// <summary>State of a licence line item; UPDATE means it was replaced by a child line item.</summary>
    public enum ProductState { NONE, ACTIVE, INACTIVE, UPDATE }

    /// <summary>How an updated line item relates to the child that replaced it.</summary>
    public enum UpdateRelations { PARENT_IS_NULL, PARENT_IS_ADD, PARENT_IS_REPLACE, PARENT_IS_UPGRADE }

    public enum Platform
    {
        [Description("no platform")] NONE,
        [Description("AutoCAD")] ACAD,
        [Description("Revit")] REVIT,
        [Description("AutoCAD and Revit")] ACADREVIT,
        [Description("BricsCAD")] BRICS
    }

    public static class PlatformExtensions
    {
        /// <summary>The platform's Description attribute, else its name.</summary>
        public static string GetDescription(this Platform platform) =>
            typeof(Platform).GetField(platform.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? platform.ToString();
    }
}
