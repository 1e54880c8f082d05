/*
 * Turns the string application symbols in the init arguments into application info objects. The
 * design app must parse, or an ArgumentException is thrown. The platform app and platform version
 * each fall back to the design app's values.
 */
using System;

using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Models;

namespace BelviLix.AutoDesign.API.Internal.Extensions
{
	internal static class ModuleInitArgsExtensions
	{
		public static ApplicationInfo GetDesignApplicationInfo(this ModuleInitArgs args)
		{
			// Parsing ignores case and, as Enum.TryParse does, also accepts numeric strings.
			if(!System.Enum.TryParse(args.DesignApp, true, out AppType appType))
			{
				throw new ArgumentException($"Not a valid application symbol ({args.DesignApp})", nameof(args.DesignApp));
			}

			return new ApplicationInfo(appType, appType.ToAbbreviation(), args.DesignAppVersion);
		}

		public static ApplicationInfo GetPlatformApplicationInfo(this ModuleInitArgs args)
		{
			if(!System.Enum.TryParse(args.DesignApp, true, out AppType designAppType))
			{
				throw new ArgumentException($"Not a valid application symbol ({args.DesignApp})", nameof(args.DesignApp));
			}

			AppType platformAppType = designAppType;
			if (!string.IsNullOrEmpty(args.PlatformApp))
			{
				// The result is ignored. On a failed parse Enum.TryParse sets the out value to
				// default(AppType), so a non-empty but unparsable PlatformApp replaces the design
				// app type with the zero value.
				System.Enum.TryParse(args.PlatformApp, true, out platformAppType);
			}

			// Only a null platform version falls back; an empty string is kept.
			return new ApplicationInfo(platformAppType, platformAppType.ToAbbreviation(), args.PlatformAppVersion ?? args.DesignAppVersion);
		}
	}
}
