/*
 * Registers and reads texts in the resource service under keys built from the Logic module's
 * codes. A key is the code's member name, prefixed with LOGIC- unless registered globally, with
 * -DEV appended for developer messages. Reads try the prefixed key first and fall back to the
 * unprefixed key when the service returns its default text, so a global entry stands in where the
 * module has none.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Logic.Enums.Internal;
using System;

namespace BelviLix.AutoDesign.Logic.Extensions.Internal
{
    internal static class ResourceServiceInternalExtensions
    {
        /// <summary>
        /// This suffix is shared by registration and lookup, and keys only match if it holds the
        /// same value at both times.
        /// </summary>
        internal static string DevMsgKeyExtension = "-DEV";

        private static string CurrentModuleAbbreviation
        {
            get { return Logic.Module.StaticValues.CurrentModuleAbbreviation; }
        }

        private static string ModulePrefix
        {
            get { return CurrentModuleAbbreviation + "-"; }
        }

        internal static void Register(this IResourceService resources, ErrorCode errorCode,
            Func<string> getter, bool globalScope = false)
        {
            // The inline prefix equals ModulePrefix, e.g. PARAMETER_MISSING is stored as
            // LOGIC-PARAMETER_MISSING, or as PARAMETER_MISSING when globalScope is true.
            resources.Register((globalScope ? string.Empty : CurrentModuleAbbreviation + "-") + errorCode.ToString("G"), getter);
        }

        internal static void RegisterDeveloperMessage(this IResourceService resources, ErrorCode errorCode,
            Func<string> getter, bool globalScope = false)
        {
            resources.Register((globalScope ? string.Empty : ModulePrefix) + errorCode.ToString("G") + DevMsgKeyExtension, getter);
        }

        internal static string GetTextResource(this IResourceService resources, ErrorCode errorCode,
            bool isLocalized = true)
        {
            string result = resources.GetTextResource(ModulePrefix + errorCode.ToString("G"), isLocalized);
            // A missing key is detected by comparison with the service's default text, so a
            // resource whose real text equals that default counts as missing.
            if (result != resources.DefaultTextResource)
                return result;
            else
                return resources.GetTextResource(errorCode.ToString("G"), isLocalized);
        }

        internal static string GetDeveloperMessage(this IResourceService resources, ErrorCode errorCode,
            bool isLocalized = true)
        {
            // E.g. ROUTING_FAILED tries LOGIC-ROUTING_FAILED-DEV, then ROUTING_FAILED-DEV; the
            // second lookup's answer is returned as it comes.
            string result = resources.GetTextResource(ModulePrefix + errorCode.ToString("G") + DevMsgKeyExtension, isLocalized);
            if (result != resources.DefaultTextResource)
                return result;
            else
                return resources.GetTextResource(errorCode.ToString("G") + DevMsgKeyExtension, isLocalized);
        }

        internal static void Register(this IResourceService resources, MessageCode messageCode,
            Func<string> getter, bool globalScope = false)
        {
            resources.Register((globalScope ? string.Empty : ModulePrefix) + messageCode.ToString("G"), getter);
        }

        internal static void RegisterDeveloperMessage(this IResourceService resources, MessageCode messageCode,
            Func<string> getter, bool globalScope = false)
        {
            resources.Register((globalScope ? string.Empty : ModulePrefix) + messageCode.ToString("G") + DevMsgKeyExtension, getter);
        }

        /// <summary>
        /// Message codes follow the same two-step lookup, e.g. TELEMETRY_SEND and then the
        /// unprefixed key.
        /// </summary>
        internal static string GetTextResource(this IResourceService resources, MessageCode messageCode,
            bool isLocalized = true)
        {
            string result = resources.GetTextResource(ModulePrefix + messageCode.ToString("G"), isLocalized);
            if (result != resources.DefaultTextResource)
                return result;
            else
                return resources.GetTextResource(messageCode.ToString("G"), isLocalized);
        }

        internal static string GetDeveloperMessage(this IResourceService resources, MessageCode messageCode,
            bool isLocalized = true)
        {
            string result = resources.GetTextResource(ModulePrefix + messageCode.ToString("G") + DevMsgKeyExtension, isLocalized);
            if (result != resources.DefaultTextResource)
                return result;
            else
                return resources.GetTextResource(messageCode.ToString("G") + DevMsgKeyExtension, isLocalized);
        }
    }
}
