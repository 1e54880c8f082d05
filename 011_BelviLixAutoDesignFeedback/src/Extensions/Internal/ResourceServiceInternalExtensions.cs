/*
 * Builds resource keys from internal error and message codes, then registers or looks them up in
 * the resource service. A module-scoped key is the module abbreviation, a dash and the enum name,
 * e.g. FEED-FEEDBACK_SEND_FAILED; a global key is the bare name; developer-message keys add the
 * -DEV suffix. Lookups try the module key first and fall back to the global key when the service
 * returns its default text, so a global entry serves whenever this module has no entry of its own.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Feedback.Enums.Internal;
using BelviLix.AutoDesign.Feedback.Module;
using System;

namespace BelviLix.AutoDesign.Feedback.Extensions.Internal
{
    internal static class ResourceServiceInternalExtensions
    {
        private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;

        private static string ModulePrefix => $"{CurrentModuleAbbreviation}-";

        /// <summary>
        /// Appended after the enum name in both registration and lookup of developer keys, e.g.
        /// FEED-FEEDBACK_SEND_FAILED-DEV.
        /// </summary>
        internal static string DevMsgKeyExtension = $"-DEV";

        internal static void Register(this IResourceService resources, ErrorCode errorCode, Func<string> getter,
            bool globalScope = false)
        {
            // With globalScope set the key has no prefix, e.g. FEEDBACK_SEND_FAILED, which the
            // lookups below reach only as their fallback.
            resources.Register($"{(globalScope ? string.Empty : $"{CurrentModuleAbbreviation}-")}{errorCode:G}", getter);
        }

        internal static void RegisterDeveloperMessage(this IResourceService resources, ErrorCode errorCode, Func<string> getter,
            bool globalScope = false)
        {
            resources.Register($"{(globalScope ? string.Empty : ModulePrefix)}{errorCode:G}{DevMsgKeyExtension}", getter);
        }

        internal static string GetTextResource(this IResourceService resources, ErrorCode errorCode, bool localized = true)
        {
            // The result is compared by string value with the service default, so a registered
            // text that equals the default counts as missing.
            var result = resources.GetTextResource($"{ModulePrefix}{errorCode:G}", localized);

            // If value is the same as the default resource, also check if there is a global value
            if (result != resources.DefaultTextResource)
            {
                return result;
            }

            // The global result is returned as is, so a miss on both keys yields whatever the
            // service gives for the global key.
            return resources.GetTextResource($"{errorCode:G}", localized);
        }

        internal static string GetDeveloperMessage(this IResourceService resources, ErrorCode errorCode, bool localized = true)
        {
            // E.g. FEEDBACK_SEND_FAILED looks up FEED-FEEDBACK_SEND_FAILED-DEV first, then
            // FEEDBACK_SEND_FAILED-DEV.
            var result = resources.GetTextResource($"{ModulePrefix}{errorCode:G}{DevMsgKeyExtension}", localized);

            // If value is the same as the default resource, also check if there is a global value
            if (result != resources.DefaultTextResource)
            {
                return result;
            }

            return resources.GetTextResource($"{errorCode:G}{DevMsgKeyExtension}", localized);
        }

        internal static void Register(this IResourceService resources, MessageCode messageCode, Func<string> getter,
            bool globalScope = false)
        {
            // Message codes use the same key scheme as error codes, so names found in both enums,
            // such as NONE, map to the same key.
            resources.Register($"{(globalScope ? string.Empty : ModulePrefix)}{messageCode:G}", getter);
        }

        internal static void RegisterDeveloperMessage(this IResourceService resources, MessageCode messageCode, Func<string> getter,
            bool globalScope = false)
        {
            resources.Register($"{(globalScope ? string.Empty : ModulePrefix)}{messageCode:G}{DevMsgKeyExtension}", getter);
        }

        internal static string GetTextResource(this IResourceService resources, MessageCode messageCode, bool localized = true)
        {
            var result = resources.GetTextResource($"{ModulePrefix}{messageCode:G}", localized);

            // If value is the same as the default resource, also check if there is a global value
            if (result != resources.DefaultTextResource)
            {
                return result;
            }

            return resources.GetTextResource($"{messageCode:G}", localized);
        }

        internal static string GetDeveloperMessage(this IResourceService resources, MessageCode messageCode, bool localized = true)
        {
            var result = resources.GetTextResource($"{ModulePrefix}{messageCode:G}{DevMsgKeyExtension}", localized);

            // If value is the same as the default resource, also check if there is a global value
            if (result != resources.DefaultTextResource)
            {
                return result;
            }

            return resources.GetTextResource($"{messageCode:G}{DevMsgKeyExtension}", localized);
        }
    }
}
