/*
 * Fills in the missing fields of a connection info object, then records the application and host
 * platform in ConfigManager.Runtime for telemetry. CompleteZenbeRixionInfo applies defaults and
 * derives ApplicationInfo's platform and version from the AppVersion string, or the other way
 * round. It also extends the platform list and reduces empty discipline and part class lists to
 * null. It ends by calling the Try wrapper, whose failures are only logged; any other failure is
 * rethrown as a GALSARENException. GetTargetUrl separately picks the URL a connection opens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using RenriRix.Extensions;

namespace RenriRix.Handlers
{
    public static class ConnectionInfoHandler
    {
        public static void CompleteZenbeRixionInfo(Data.ZenbeRixionInfo info)
        {
            try
            {
                // The user hash is always overwritten from ConfigManager, unlike the fields below,
                // which keep any value the caller already set.
                info.UserIdHash = ConfigManager.UserIdHash;

                if (string.IsNullOrEmpty(info.Language))
                {
                    info.Language = ConfigManager.Culture.DefaultLanguage;
                }
                if (string.IsNullOrEmpty(info.Application))
                {
                    info.Application = "belvilix";
                }
                if (string.IsNullOrEmpty(info.ControllerVersion))
                {
                    info.ControllerVersion = Utils.AssemblyInfoHandler.AssemblyVersion.ToString(3);
                }
                if (info.ApplicationInfo == null)
                {
                    info.ApplicationInfo = new Data.ApplicationInfo()
                    {
                        ID = info.Application,
                    };

                    // AppVersion is read as a run of letters, then a run of digits: "MRV201" gives
                    // Platform "MRV" and Version 201. Only the first run of each counts, so
                    // "MC23x5" yields "MC" and 23. With no digits, Value is empty and int.Parse
                    // throws, which the outer catch wraps.
                    if (!string.IsNullOrEmpty(info.AppVersion))
                    {
                        Match rgMatch;
                        rgMatch = Regex.Match(info.AppVersion, "[a-zA-Z]+");
                        info.ApplicationInfo.Platform = rgMatch.Value;
                        rgMatch = Regex.Match(info.AppVersion, "[0-9]+");
                        info.ApplicationInfo.Version = int.Parse(rgMatch.Value);
                    }

                }
                else if (string.IsNullOrEmpty(info.AppVersion) && (info.ApplicationInfo.Version > 0) && !string.IsNullOrEmpty(info.ApplicationInfo.Platform))
                {
                    // The reverse direction rebuilds AppVersion from a caller-supplied
                    // ApplicationInfo, so Platform "MC" with Version 23 gives "MC23". It runs only
                    // when both parts are present.
                    info.AppVersion = info.ApplicationInfo.Platform + info.ApplicationInfo.Version.ToString();
                }

                // The list is reassigned on every call, so extra entries added below do not pile
                // up over repeated calls. Its first entry is null when no platform was parsed.
                info.ApplicationInfo.Platforms = new List<string>() { info.ApplicationInfo.Platform };
                if (info.IsBelviLixUser())
                {
                    // Add special platforms of BelviLix
                    if (info.ApplicationInfo.Platform == "MRV")
                    {
                        info.ApplicationInfo.Platforms.Add("MCRV");
                    }
                    else if (info.ApplicationInfo.Platform == "MC" || info.ApplicationInfo.Platform == "MCE")
                    {
                        info.ApplicationInfo.Platforms.Add("MCAC");
                    }
                    else if (info.ApplicationInfo.Platform == "MCBRX")
                    {
                        info.ApplicationInfo.Platforms.Add("MCBRX");
                    }
                }

                if (info.Disciplines != null)
                {
                    // Removing noneId first means a list holding only placeholder values counts as
                    // empty below and becomes null.
                    info.Disciplines.RemoveAll(d => d == MagiQpdSrv.disciplineId.noneId);
                }
                if (info.Disciplines == null || info.Disciplines.Count == 0)
                {
                    // If no Disciplines, set to null
                    info.Disciplines = null;
                }
                else
                {
                    // If has Disciplines then discard value in the deprecated field
                    info.Discipline = MagiQpdSrv.disciplineId.noneId;
                }

                if (info.PartClasses != null)
                {
                    // Same cleanup as for disciplines: [noneId, X] becomes [X] and resets
                    // PartClass, while [noneId] becomes null and leaves PartClass as it was.
                    info.PartClasses.RemoveAll(d => d == MagiQpdSrv.partClassId.noneId);
                }
                if (info.PartClasses == null || info.PartClasses.Count == 0)
                {
                    // If no PartClasses, set to null
                    info.PartClasses = null;
                }
                else
                {
                    // If has PartClasses then discard value in the deprecated field
                    info.PartClass = MagiQpdSrv.partClassId.noneId;
                }

                // Store values to ConfigManager.Runtime
                TryUpdatePlatformAndBelviLixInfosIfNotFilled(info);
            }
            catch (Exceptions.GALSARENException)
            {
                // Already-wrapped errors pass through unchanged so they are not wrapped twice;
                // everything else is wrapped with ErrorCompleteConnectionInfoFailed below.
                throw;
            }
            catch (Exception e)
            {
                throw Factories.GALSARENExceptionFactory.CreateGALSARENException(Enums.ResourceCode.ErrorCompleteConnectionInfoFailed, e, "An exception occurred when attempting to CompleteZenbeRixionInfo.");
            }
        }

        public static string GetTargetUrl(Data.ZenbeRixionInfo info)
        {
            // Precedence is an explicit LandingPageUrl, then the endpoint for LandingPageKey, then
            // the search page. The search page is also used when the key lookup returns null.
            // SubPage is then appended with no separator added.
            string url = info.LandingPageUrl ?? (info.LandingPageKey != null ? ConfigManager.Endpoint.GetUrl(info.LandingPageKey) : null) ?? ConfigManager.Endpoint.GetUrl(Enums.DalneNexUrl.DalneNexSearch);
            if (!string.IsNullOrWhiteSpace(info.SubPage))
            {
                url += info.SubPage;
            }
            return url;
        }

        static private bool TryUpdatePlatformAndBelviLixInfosIfNotFilled(Data.ZenbeRixionInfo info)
        {
            try
            {
                // Any failure here, such as an unknown culture name in info.Language, is logged as
                // a warning and turned into a false return, so it never reaches
                // CompleteZenbeRixionInfo's catch blocks.
                UpdatePlatformAndBelviLixInfosIfNotFilled(info);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.LogError($"An exception occurred when attempting to update BelviLix info for telemetry based on connection info. {e}", Enums.ErrorLevel.WARNING);
                return false;
            }
        }

        static private void UpdatePlatformAndBelviLixInfosIfNotFilled(Data.ZenbeRixionInfo info)
        {
            if (info == null && info.ApplicationInfo != null)
            {
                return;
            }

            // Both runtime entries must still be null. If either one is set, neither is touched,
            // so the first connection info that gets this far decides both.
            if ((ConfigManager.Runtime.BelviLix ?? ConfigManager.Runtime.Platform) == null && info.ApplicationInfo != null)
            {
                // Without an explicit Platform, the first known identifier in Platforms is used.
                // The three flags then pick the host, and any other value maps to Unknown.
                var platform = info.ApplicationInfo.Platform ?? info.ApplicationInfo.Platforms.FirstOrDefault(p => p == "MRV" || p == "MC" || p == "MBC");
                bool revit = platform == "MRV";
                bool autocad = platform == "MC";
                bool bricscad = platform == "MBRX";

                if (ConfigManager.Runtime.BelviLix == null)
                {
                    // For example, platform "MRV" with Version 201 gives Type BelviLixRevit, Title
                    // "BelviLix for Revit" and Version 2020.1; a Version outside 100 to 999 leaves
                    // Version null.
                    var belviLixInfo = new Data.Report.ReportApplicationInfo
                    {
                        Type = (revit ? Enums.AppType.BelviLixRevit : autocad ? Enums.AppType.BelviLixAutoCAD : bricscad ? Enums.AppType.Bricscad : Enums.AppType.Unknown),
                        Culture = CultureInfo.GetCultureInfo(info.Language),
                        Title = $"BelviLix for {(revit ? "Revit" : autocad ? "AutoCAD" : bricscad ? "BricsCAD" : "Unknown")}",
                        Version = IntToBelviLixVersion(info.ApplicationInfo.Version)
                    };
                    ConfigManager.Runtime.BelviLix = belviLixInfo;
                }

                if (ConfigManager.Runtime.Platform == null)
                {
                    var type = revit ? Enums.AppType.Revit : autocad ? Enums.AppType.AutoCAD : bricscad ? Enums.AppType.Bricscad : Enums.AppType.Unknown;
                    // The host entry takes its Title from the enum name. Its version comes from
                    // info.Platform, a separate string such as "Revit_2021", not from
                    // ApplicationInfo.
                    var platformInfo = new Data.Report.ReportApplicationInfo
                    {
                        Type = type,
                        Culture = CultureInfo.GetCultureInfo(info.Language),
                        Title = type.ToString(),
                        Version = PlatformStrToVersion(info.Platform)
                    };
                    ConfigManager.Runtime.Platform = platformInfo;
                }
            }
        }

        // Convert integer like 201 to BelviLix version 2020.1
        static private Version IntToBelviLixVersion(int num)
        {
            // Only three-digit values are accepted. Anything else, including 0 from an unparsed
            // AppVersion, returns null. Another example: 215 gives year 21 and number 5, so
            // 2021.5.
            if (num >= 100 && num <= 999)
            {
                int year = num / 10;        // -> 10 to 99
                int number = num - (year * 10); // -> 0 to 9
                return new Version(2000 + year, number);   // e.g. 201 -> 2020.1
            }
            return null;
        }

        static private Version PlatformStrToVersion(string platform)
        {
            if (!string.IsNullOrEmpty(platform))
            {
                // Lowercasing makes the prefix match case-insensitive, so "Revit_2021" and
                // "REVIT_2021" both give 2021.0.0.
                platform = platform.ToLower();

                var revitStr = "revit_";
                // Exactly four characters must follow the prefix. "revit_21" fails the length
                // check, matches no other prefix and reaches the final return null.
                if (platform.StartsWith(revitStr) && platform.Length == revitStr.Length + 4)
                {
                    if (int.TryParse(platform.Substring(revitStr.Length, 4), out int year))
                    {
                        return new Version(year, 0, 0);
                    }
                    else
                    {
                        return null;
                    }
                }

                var autocadStr = "autocad_";
                // AutoCAD years are translated to release numbers rather than used directly, e.g.
                // "autocad_2020" gives 23.1.0.
                if (platform.StartsWith(autocadStr) && platform.Length == autocadStr.Length + 4)
                {
                    if (int.TryParse(platform.Substring(autocadStr.Length, 4), out int year))
                    {
                        return AutoCADYearToVersion(year);
                    }
                    else
                    {
                        return null;
                    }
                }

                var bricscadStr = "bricscad_";
                if (platform.StartsWith(bricscadStr) && platform.Length == bricscadStr.Length + 4)
                {
                    if (int.TryParse(platform.Substring(bricscadStr.Length, 4), out int year))
                    {
                        return new Version(year, 0, 0);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Read https://knowledge.autodesk.com/support/autocad/learn-explore/caas/sfdcarticles/sfdcarticles/How-to-match-AutoCAD-version-to-build-number.html to vews true AutoCAD release numbers for each year
        /// </summary>
        static private Version AutoCADYearToVersion(int year)
        {
            // Only 2016 to 2024 are mapped. Any other year returns null, which leaves the platform
            // version unset.
            switch (year)
            {
                case 2016:
                    return new Version(20, 1, 0);
                case 2017:
                    return new Version(21, 0, 0);
                case 2018:
                    return new Version(22, 0, 0);
                case 2019:
                    return new Version(23, 0, 0);
                case 2020:
                    return new Version(23, 1, 0);
                case 2021:
                    return new Version(24, 0, 0);
                case 2022:
                    return new Version(24, 1, 0);
                case 2023:
                    return new Version(24, 2, 0);
                case 2024:
                    return new Version(24, 3, 0);
                default:
                    return null;
            }
        }

    }
}
