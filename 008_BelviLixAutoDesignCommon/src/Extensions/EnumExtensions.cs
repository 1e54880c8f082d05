/*
 * Converts the domain enums into related forms. An ErrorLevel becomes a first letter, a dialog
 * icon or an error-code visibility flag. An AppType becomes an abbreviation, a display title or a
 * platform type, and a MADMethod becomes a ClaimType. There are also predicates over flags and
 * HandleErrorStatus. Each switch throws ArgumentOutOfRangeException for a value it has no case
 * for, so a new enum member needs a case added in every switch that should accept it.
 */
using BelviLix.AutoDesign.Common.Enums;

// ReSharper disable InconsistentNaming
using static BelviLix.AutoDesign.Common.Enums.ErrorLevel;

namespace BelviLix.AutoDesign.Common.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Threshold for IncludeErrorCodeInFriendlyMessage, which compares underlying enum values.
        /// With the default of Warning, any level whose value is at least Warning's returns true.
        /// </summary>
        internal static ErrorLevel IncludeErrorCodeInFriendlyMessagesLimit { get; set; } = Warning;

        /// <summary>
        /// Format "G" yields the member name, so Warning gives 'W'. A value with no defined name
        /// formats as its number, giving its first digit.
        /// </summary>
        public static char GetFirstCharacter(this ErrorLevel level) => level.ToString("G")[0];

        public static bool IncludeErrorCodeInFriendlyMessage(this ErrorLevel level) =>
            level >= IncludeErrorCodeInFriendlyMessagesLimit;

        /// <summary>
        /// The short code returned here is what CurrentAppAbbr in the factories reads for the
        /// running app.
        /// </summary>
        public static string ToAbbreviation(this AppType type)
        {
            switch (type)
            {
                case AppType.Unknown:
                    return "UKN";
                case AppType.MADAPI:
                    return "MA";
                
                case AppType.MADDesktop:
                    return "MD";
                case AppType.MLTraining:
                    return "MLT";
                
                case AppType.MCREV:
                    return "MCREV";

                case AppType.MCACA:
                    return "MCACA";

                case AppType.GMEP:
                    return "GMEP";

                case AppType.ACAD:
                    return "ACAD";

                case AppType.Revit:
                    return "RVT";

                case AppType.WebAPI:
                    return "WA";

                case AppType.UnitTest:
                    return "UT";

                case AppType.TestApp:
                    return "TA";

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Display name per app type, covering the same types that ToAbbreviation and
        /// GetPlatformType accept.
        /// </summary>
        public static string ToTittle(this AppType type)
        {
            switch (type)
            {
                case AppType.Unknown:
                    return "Unknown";

                case AppType.MADAPI:
                    return "BelviLix Automatic Design API";

                case AppType.MADDesktop:
                    return "BelviLix Automatic Design";

                case AppType.MLTraining:
                    return "Machine Learning Training";

                case AppType.MCREV:
                    return "BelviLix for Revit";

                case AppType.MCACA:
                    return "BelviLix for AutoCAD";

                case AppType.GMEP:
                    return "Braletor MEP Design";

                case AppType.ACAD:
                    return "Autodesk AutoCAD";

                case AppType.Revit:
                    return "Autodesk Revit";

                case AppType.WebAPI:
                    return "Web API";

                case AppType.UnitTest:
                    return "Unit Test";

                case AppType.TestApp:
                    return "Test App";

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Maps an add-in type to its host (MCREV to Revit, MCACA to ACAD), maps MADAPI and
        /// MADDesktop to Unknown, and returns every other listed type unchanged. Unknown itself has
        /// no case, so it throws here even though ToAbbreviation and ToTittle accept it.
        /// </summary>
        public static AppType GetPlatformType(this AppType type)
        {
            switch (type)
            {
                case AppType.MADAPI:
                case AppType.MADDesktop:
                    return AppType.Unknown;

                case AppType.MCREV:
                    return AppType.Revit;
                
                case AppType.MCACA:
                    return AppType.ACAD;

                case AppType.GMEP:
                case AppType.ACAD:
                case AppType.Revit:
                case AppType.WebAPI:
                case AppType.UnitTest:
                case AppType.TestApp:
                case AppType.MLTraining:
                    return type;

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Both Error and Fatal produce the Error icon, and no level produces Question.
        /// </summary>
        public static DialogIconType ToDialogIconType(this ErrorLevel level)
        {
            switch (level)
            {
                case Info:
                    return DialogIconType.Information;

                case Warning:
                    return DialogIconType.Warning;

                case Error:
                    return DialogIconType.Error;

                case Fatal:
                    // NOTE: no difference between Error and Fatal dialog types
                    return DialogIconType.Error;

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(level), level, null);
            }
        }

        /// <summary>
        /// HasFlag is true only when every bit of testOption is set in options. A testOption of
        /// zero therefore always returns true.
        /// </summary>
        public static bool IsModuleInstallOptionEnabled(this ModuleInstallOptions options, ModuleInstallOptions testOption)
        {
            return options.HasFlag(testOption);
        }

        public static ClaimType ToClaimType(this MADMethod method)
        {
            switch (method)
            {
                case MADMethod.None:
                    return ClaimType.None;
                case MADMethod.Handshake:
                    return ClaimType.HandshakeWithService;
                case MADMethod.Status:
                    return ClaimType.ServiceStatus;
                case MADMethod.HandleError:
                    return ClaimType.ServiceAppAccess;
                case MADMethod.Exit:
                    return ClaimType.CloseServiceApp;
                case MADMethod.RouteRadiatorConnections:
                    return ClaimType.RadiatorConnectionsRoute;
                case MADMethod.RouteUnderfloorHeating:
                    return ClaimType.UnderfloorHeatingRoute;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(method), method, null);
            }
        }

        public static bool IsActionRequired(this HandleErrorStatus status)
        {
            return status == HandleErrorStatus.ActionRequired;
        }

        /// <summary>
        /// True for either outcome of a performed action, success or failure. ActionRequired and
        /// any other status give false.
        /// </summary>
        public static bool IsActionPerformed(this HandleErrorStatus status)
        {
            return status == HandleErrorStatus.Successful || status == HandleErrorStatus.Failed;
        }
    }
}
