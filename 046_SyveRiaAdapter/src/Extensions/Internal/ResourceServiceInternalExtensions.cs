/*
 * Registers and looks up text resources keyed by error or message codes. A key is the enum name,
 * prefixed with the module abbreviation and a dash unless registered globally, and suffixed with
 * -DEV for developer messages. For example, ROUTING_FAILED as a non-global developer message
 * becomes the abbreviation followed by "-ROUTING_FAILED-DEV". Lookups try the module-prefixed key
 * first and fall back to the unprefixed one, so a globally registered text is used whenever no
 * module-specific entry exists.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using SyveRia.Adapter.Enums.Internal;
using SyveRia.Adapter.Module;
using System;

namespace SyveRia.Adapter.Extensions.Internal
{
    internal static class ResourceServiceInternalExtensions
    {
        /// <summary>
        /// Appended after the code name to form developer-message keys, keeping them apart from
        /// user-facing texts for the same code.
        /// </summary>
        internal static string DevMsgKeyExtension = "-DEV";
        private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;
        private static string ModulePrefix => CurrentModuleAbbreviation + "-";

        internal static void Register(this IResourceService resources, ErrorCode errorCode, Func<string> getter, bool globalScope = false)
        {
            // Builds the same prefix as ModulePrefix inline. With globalScope set, only the bare
            // code name is registered, which makes it the fallback entry for lookups.
            resources.Register((globalScope ? string.Empty : CurrentModuleAbbreviation + "-") + errorCode, getter);
        }

        internal static void RegisterDeveloperMessage(this IResourceService resources, ErrorCode errorCode, Func<string> getter, bool globalScope = false)
        {
            resources.Register((globalScope ? string.Empty : ModulePrefix) + errorCode + DevMsgKeyExtension, getter);
        }

        internal static string GetTextResource(this IResourceService resources, ErrorCode errorCode, bool localized = true)
        {
            var message = resources.GetTextResource(ModulePrefix + errorCode, localized);

            // A result equal to DefaultTextResource means the prefixed key is not registered,
            // which triggers the fallback below.
            if (message != resources.DefaultTextResource) return message;

            //no module-specific resource, return with default prefix instead
            return resources.GetTextResource(errorCode.ToString(), localized);
        }

        internal static string GetDeveloperMessage(this IResourceService resources, ErrorCode errorCode, bool localized = true)
        {
            // Example for PARAMETER_MISSING: the key tried first is the module prefix plus
            // "PARAMETER_MISSING-DEV", then "PARAMETER_MISSING-DEV" alone.
            var message = resources.GetTextResource(ModulePrefix + errorCode + DevMsgKeyExtension, localized);

            if (message != resources.DefaultTextResource) return message;

            //no module-specific resource, return with default prefix instead
            return resources.GetTextResource(errorCode + DevMsgKeyExtension, localized);
        }

        internal static void Register(this IResourceService resources, MessageCode messageCode, Func<string> getter, bool globalScope = false)
        {
            // Message codes follow the same key scheme as error codes, so NONE, present in both
            // enums, maps to the same key from either.
            resources.Register((globalScope ? string.Empty : ModulePrefix) + messageCode, getter);
        }

        internal static void RegisterDeveloperMessage(this IResourceService resources, MessageCode messageCode, Func<string> getter, bool globalScope = false)
        {
            resources.Register((globalScope ? string.Empty : ModulePrefix) + messageCode + DevMsgKeyExtension, getter);
        }

        internal static string GetTextResource(this IResourceService resources, MessageCode messageCode, bool localized = true)
        {
            var message = resources.GetTextResource(ModulePrefix + messageCode, localized);

            if (message != resources.DefaultTextResource) return message;

            //no module-specific resource, return with default prefix instead
            return resources.GetTextResource(messageCode.ToString(), localized);
        }

        internal static string GetDeveloperMessage(this IResourceService resources, MessageCode messageCode, bool localized = true)
        {
            // Same prefixed-then-global lookup as for error codes, applied to the message code's
            // -DEV key.
            var message = resources.GetTextResource(ModulePrefix + messageCode + DevMsgKeyExtension, localized);

            if (message != resources.DefaultTextResource) return message;

            //no module-specific resource, return with default prefix instead
            return resources.GetTextResource(messageCode + DevMsgKeyExtension, localized);
        }
    }
}
