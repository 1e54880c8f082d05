/*
 * Builds resource keys from an ErrorCode and the module abbreviation, registers text getters under
 * them, and reads text back, falling back from the module-prefixed key to the bare one. Register
 * and RegisterDeveloperMessage write the keys that GetTextResource and GetDeveloperMessage look
 * up, so both sides must build the same strings.
 */
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.ML.Service.Enum.Internal;
using BelviLix.AutoDesign.ML.Service.Module;

namespace BelviLix.AutoDesign.ML.Service.Extensions.Internal;

internal static class ResourceServiceInternalExtensions
{
	#region Internal

	internal static void Register(this IResourceService resources, ErrorCode errorCode, Func<string> getter,
		bool globalScope = false)
	{
		// With globalScope false, PYTHON_COMMAND_FAILED is stored as MLSRV-PYTHON_COMMAND_FAILED;
		// with true, as PYTHON_COMMAND_FAILED.
		resources.Register($"{(globalScope ? string.Empty : $"{CurrentModuleAbbreviation}-")}{errorCode:G}", getter);
	}

	internal static void RegisterDeveloperMessage(this IResourceService resources, ErrorCode errorCode, Func<string> getter,
		bool globalScope = false)
	{
		resources.Register($"{(globalScope ? string.Empty : ModulePrefix)}{errorCode:G}{DevMsgKeyExtension}", getter);
	}

	internal static string GetTextResource(this IResourceService resources, ErrorCode errorCode, bool localized = true)
	{
		var moduleSpecific = resources.GetTextResource(ModulePrefix + errorCode.ToString("G"), localized);
		// A result equal to DefaultTextResource means no module-specific entry exists, so the
		// unprefixed key is tried.
		if (moduleSpecific != resources.DefaultTextResource)
		{
			return moduleSpecific;
		}
		else
		{
			return resources.GetTextResource(errorCode.ToString("G"), localized);
		}
	}

	internal static string GetDeveloperMessage(this IResourceService resources, ErrorCode errorCode, bool localized = true)
	{
		var moduleSpecific =
			resources.GetTextResource($"{ModulePrefix}{errorCode:G}{DevMsgKeyExtension}", localized);
		if (moduleSpecific != resources.DefaultTextResource)
		{
			return moduleSpecific;
		}
		else
		{
			return resources.GetTextResource($"{errorCode:G}{DevMsgKeyExtension}", localized);
		}
	}

    #endregion

    #region Private
    /// <summary>
    /// Appended to the error key to keep developer text separate, e.g.
    /// MLSRV-PYTHON_COMMAND_FAILED-DEV.
    /// </summary>
    internal static string DevMsgKeyExtension = "-DEV";

	private static string ModulePrefix
	{
		get { return $"{CurrentModuleAbbreviation}-"; }
	}

	#region Properties
	private static string CurrentModuleAbbreviation => StaticValues.CurrentModuleAbbreviation;
	#endregion

	#endregion
}
