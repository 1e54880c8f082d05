using System;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Enums.Internal;
using BelviLix.AutoDesign.ServiceApp.Module;

namespace BelviLix.AutoDesign.ServiceApp.Extensions.Internal
{
    internal static class ResourceServiceInternalExtensions
    {
        /// <summary>
        /// Suffix that separates developer message keys from user text keys, e.g.
        /// "SAPP-GRPC_INIT_FAILED-DEV".
        /// </summary>
        internal static string DevMsgKeyExtension = "-DEV";
        private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;
        /// <summary>
        /// Module keys take the form abbreviation, hyphen, enum name, e.g.
        /// "SAPP-NAVIGATION_FAILED".
        /// </summary>
        private static string ModulePrefix => CurrentModuleAbbreviation + "-";

        #region ErrorCode
        /// <summary>
        ///     Registers the specified key with the specified getter; 
        ///     the key is prefixed with the current module abbreviation.
        /// </summary>
        /// <param name="resources">The resources.</param>
        /// <param name="errorCode">The key, will be automatically prefixed with the module name.</param>
        /// <param name="getter">The getter.</param>
        /// <param name="globalScope">if set to <c>true</c> the key is not prefixed.</param>
        internal static void Register(this IResourceService resources, ErrorCode errorCode, Func<string> getter, bool globalScope = false) =>
            resources.Register((globalScope ? string.Empty : StaticValues.CurrentModuleAbbreviation + "-") + errorCode.ToString("G"), getter);

        /// <summary>
        /// With globalScope the key has no module prefix, so it can collide with the same code name
        /// from other modules.
        /// </summary>
        internal static void RegisterDeveloperMessage(this IResourceService resources, ErrorCode errorCode, Func<string> getter, bool globalScope = false) =>
            resources.Register((globalScope ? string.Empty : ModulePrefix) + errorCode.ToString("G") + DevMsgKeyExtension, getter);

        internal static string GetTextResource(this IResourceService resources, ErrorCode errorCode, bool localized = true)
        {
            // Tries the module-prefixed key first; when the service returns its default text, it
            // retries the bare enum name as the global key.
            var result = resources.GetTextResource(ModulePrefix + errorCode.ToString("G"), localized);
            // The fallback is detected by comparing against DefaultTextResource, so a resource
            // whose real text equals the default is treated as missing.
            return (result != resources.DefaultTextResource) ? result : resources.GetTextResource(errorCode.ToString("G"), localized);
        }

        internal static string GetDeveloperMessage(this IResourceService resources, ErrorCode errorCode, bool localized = true)
        {
            // Same two-step lookup as GetTextResource, with the developer suffix added to both
            // keys.
            var result = resources.GetTextResource(ModulePrefix + errorCode.ToString("G") + DevMsgKeyExtension, localized);
            return (result != resources.DefaultTextResource) ? result : resources.GetTextResource(errorCode.ToString("G") + DevMsgKeyExtension, localized);
        }
        #endregion

        #region MessageCode
        /// <summary>
        ///     Registers the specified key with the specified getter; 
        ///     the key is prefixed with the current module abbreviation.
        /// </summary>
        /// <param name="resources">The resources.</param>
        /// <param name="messageCode">The key, will be automatically prefixed with the module name.</param>
        /// <param name="getter">The getter.</param>
        /// <param name="globalScope">if set to <c>true</c> the key is not prefixed.</param>
        internal static void Register(this IResourceService resources, MessageCode messageCode, Func<string> getter, bool globalScope = false) =>
            resources.Register((globalScope ? string.Empty : ModulePrefix) + messageCode.ToString("G"), getter);

        internal static void RegisterDeveloperMessage(this IResourceService resources, MessageCode messageCode, Func<string> getter, bool globalScope = false) =>
            resources.Register((globalScope ? string.Empty : ModulePrefix) + messageCode.ToString("G") + DevMsgKeyExtension, getter);

        internal static string GetTextResource(this IResourceService resources, MessageCode messageCode, bool localized = true)
        {
            // Module-scoped lookup with a global fallback, mirroring the ErrorCode overload.
            var result = resources.GetTextResource(ModulePrefix + messageCode.ToString("G"), localized);
            return (result != resources.DefaultTextResource) ? result : resources.GetTextResource(messageCode.ToString("G"), localized);
        }

        internal static string GetDeveloperMessage(this IResourceService resources, MessageCode messageCode, bool localized = true)
        {
            var result = resources.GetTextResource(ModulePrefix + messageCode.ToString("G") + DevMsgKeyExtension, localized);
            return (result != resources.DefaultTextResource) ? result : resources.GetTextResource(messageCode.ToString("G") + DevMsgKeyExtension, localized);
        }
        #endregion
    }
}
