/*
 * Creates one ResourceManager for this assembly's LicenseManagementUtility.Properties.Resources
 * resources on first read and reuses it after that.
 */
using System.Resources;

namespace LicenseManagementUtility.Properties
{
    /// <summary>The licence-state texts of Resources.resx.</summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources() { }

        public static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("LicenseManagementUtility.Properties.Resources", typeof(Resources).Assembly));
    }
}
