using BelviLix.AutoDesign.Common.Enums.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using System;

namespace BelviLix.AutoDesign.Common.Extensions.Internal
{
	/// <summary>
	/// Resource key helpers. Module keys look like "COMM-Name", developer keys add "-DEV", and
	/// global keys drop the module prefix.
	/// </summary>
	internal static class ResourceServiceInternalExtensions
	{
		private static string CurrentModuleAbbreviation { get; } = "COMM";

		/// <summary>
		/// Suffix that separates a developer message key from the friendly key for the same code.
		/// </summary>
		internal static string DevMsgKeyExtension = "-DEV";

		/// <summary>
		/// Example: "COMM-" + "Unexpected" + "-DEV" gives "COMM-Unexpected-DEV".
		/// </summary>
		private static string ModulePrefix { get; } = $"{CurrentModuleAbbreviation}-";


		/// <summary>Registers a getter for a new <paramref name="errorCode"/>.</summary>
		/// <param name="globalScope">Set to true if the resource string should not be the error code prefixed with module abbreviation.
		/// Typically this is used for <see cref="ErrorCode.Unexpected"/> or 3rd party lib errors.</param>
		internal static void Register(this IResourceService resources, ErrorCode errorCode, Func<string> getter, bool globalScope = false)
			=> resources.Register((globalScope ? string.Empty : CurrentModuleAbbreviation + "-") + $"{errorCode:G}", getter);

		/// <summary>Registers a getter for a developer message associated with an error.</summary>
		internal static void RegisterDeveloperMessage(this IResourceService resources, ErrorCode errorCode, Func<string> getter, bool globalScope = false)
			=> resources.Register((globalScope ? string.Empty : ModulePrefix) + $"{errorCode:G}" + DevMsgKeyExtension, getter);


		/// <summary>Returns value of a key [[<see cref="CurrentModuleAbbreviation"/>]-]<paramref name="errorCode"/>.</summary>
		internal static string GetTextResource(this IResourceService resources, ErrorCode errorCode, bool localized = true)
		{
			// The module-scoped key is tried first. Only when the service returns its default text
			// is the global key (no prefix) tried, so module entries win.
			var resource = resources.GetTextResource(ModulePrefix + $"{errorCode:G}", localized);
			// This is a string comparison against the default, so a resource whose real text
			// equals the default falls through to the global key.
			if (resource != resources.DefaultTextResource)
				return resource;
			else
				return resources.GetTextResource($"{errorCode:G}", localized);
		}

		/// <summary>Returns <paramref name="errorCode"/>'s associated developer message.</summary>
		internal static string GetDeveloperMessage(this IResourceService resources, ErrorCode errorCode, bool localized = true)
		{
			// Same two-step lookup as the friendly text, but with the "-DEV" suffix on both keys.
			var resource = resources.GetTextResource(ModulePrefix + $"{errorCode:G}" + DevMsgKeyExtension, localized);
			if (resource != resources.DefaultTextResource)
				return resource;
			else
				return resources.GetTextResource($"{errorCode:G}" + DevMsgKeyExtension, localized);
		}

		/// <summary>Registers a getter for a new <paramref name="messageCode"/>.</summary>
		/// <param name="globalScope">Set to true if the resource string should not be the error code prefixed with module abbreviation.
		/// Typically this is used for <see cref="ErrorCode.Unexpected"/> or 3rd party lib errors.</param>
		internal static void Register(this IResourceService resources, MessageCode messageCode, Func<string> getter, bool globalScope = false)
			=> resources.Register((globalScope ? string.Empty : ModulePrefix) + $"{messageCode:G}", getter);

		/// <summary>Registers a getter for a developer message associated with a <paramref name="messageCode"/>.</summary>
		internal static void RegisterDeveloperMessage(this IResourceService resources, MessageCode messageCode, Func<string> getter, bool globalScope = false)
			=> resources.Register((globalScope ? string.Empty : ModulePrefix) + $"{messageCode:G}" + DevMsgKeyExtension, getter);


		/// <summary>Returns value of a key [[<see cref="CurrentModuleAbbreviation"/>]-]<paramref name="messageCode"/>.</summary>
		internal static string GetTextResource(this IResourceService resources, MessageCode messageCode, bool localized = true)
		{
			// MessageCode uses the same key scheme as ErrorCode, so names shared between the two
			// enums map to the same key.
			var resource = resources.GetTextResource(ModulePrefix + $"{messageCode:G}", localized);
			if (resource != resources.DefaultTextResource)
				return resource;
			else
				return resources.GetTextResource($"{messageCode:G}", localized);
		}

		/// <summary>Returns <paramref name="messageCode"/>'s associated developer message.</summary>
		internal static string GetDeveloperMessage(this IResourceService resources, MessageCode messageCode, bool localized = true)
		{
			var resource = resources.GetTextResource(ModulePrefix + $"{messageCode:G}" + DevMsgKeyExtension, localized);
			if (resource != resources.DefaultTextResource)
				return resource;
			else
				return resources.GetTextResource($"{messageCode:G}" + DevMsgKeyExtension, localized);
		}
	}
}
