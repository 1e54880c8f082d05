/*
 * Hands out one shared module description, built by ModuleInfoFactory the first time GetModuleInfo
 * is called; the services argument is not read.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.ML.Service.Factories.Internal;

namespace BelviLix.AutoDesign.Feedback.Extensions.Internal;

internal static class AppServicesExtension
{
	#region Public

	public static IModuleInfo GetModuleInfo(this IAppServices services)
	{
		return _ModuleInfo.Value;
	}

	#endregion

	#region Private

	#region Lazy Fields

	/// <summary>
	/// Lazy defers creation until first access, then caches it.
	/// </summary>
	private static Lazy<IModuleInfo> _ModuleInfo = new(() =>
	{
		return ModuleInfoFactory.Create();
	});
	#endregion

	#endregion
}
