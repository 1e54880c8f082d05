using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;

namespace BelviLix.AutoDesign.Common.Extensions
{
    public static class ResourceServicesExtensions
    {
        /// <summary>
        /// Resolved from the DI container when the class is first initialized, so the container
        /// must be ready before any first use.
        /// </summary>
        private static IResourceService Resources { get; }
            = DIContainer.Instance.Resolve<IResourceService>();


        public static bool IsDefaultTextResource(this string str)
        {
            return str == Resources.DefaultTextResource;
        }
    }
}
