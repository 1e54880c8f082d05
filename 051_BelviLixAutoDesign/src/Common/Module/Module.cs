/*
 * Keeps one static app type, and AppAbbr recomputes its abbreviation from it on each read.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;

namespace BelviLix.AutoDesign.Common.Module
{
	internal static class Module
	{
		static public AppType AppType { get; set; }

		static public string AppAbbr => AppType.ToAbbreviation();
	}
}
