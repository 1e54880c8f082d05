/*
 * Maps the application's enums to display and lookup values. Error levels become letters, dialog
 * icons and a threshold test for showing error codes. Application types become abbreviations,
 * titles and their host platform. Service methods become claim types, and error-handling statuses
 * become yes/no tests. Each switch-based mapper throws ArgumentOutOfRangeException for a value
 * with no case, so a new enum member needs a case in each of them. The threshold for
 * IncludeErrorCodeInFriendlyMessage is one settable static that every caller shares.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Enums.Internal;
using BelviLix.AutoDesign.Common.Extensions.Internal;
using System;

namespace BelviLix.AutoDesign.Common.Extensions
{
    static class EnumExtensions
    {
        public static char GetFirstCharacter(this ErrorLevel level)
        {
            // Uses the member name, so Warning gives 'W'; for a value with no defined name,
            // ToString("G") returns the number, so the result is a digit or a minus sign.
            return level.ToString("G")[0];
        }

        public static bool IncludeErrorCodeInFriendlyMessage(this ErrorLevel level)
        {
            // Compares the numeric enum values, so with the default limit of Warning, any level
            // whose value is at least Warning's returns true.
            return level >= IncludeErrorCodeInFriendlyMessagesLimit;
        }

        /// <summary>
        /// The internal setter lets code in this assembly change the threshold, and the change
        /// applies to every later call in the process.
        /// </summary>
        internal static ErrorLevel IncludeErrorCodeInFriendlyMessagesLimit { get; set; } = ErrorLevel.Warning;

        /// <summary>
        /// Short codes for logs and identifiers; some types keep their full name (MCREV, GMEP),
        /// while others are shortened (Revit to RVT, Unknown to UKN).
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
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Display titles per application type; every member handled here needs a case, otherwise
        /// the call throws.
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
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Maps an add-in type to the host it runs in, so MCREV gives Revit and MCACA gives ACAD.
        /// The two MAD types yield Unknown, and every other handled type maps to itself. Unknown
        /// itself has no case here and therefore throws.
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
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public static DialogIconType ToDialogIconType(this ErrorLevel level)
        {
            switch (level)
            {
            case ErrorLevel.Info:
                return DialogIconType.Information;
            case ErrorLevel.Warning:
                return DialogIconType.Warning;
            case ErrorLevel.Error:
                return DialogIconType.Error;
            // Fatal and Error both produce the Error icon.
            case ErrorLevel.Fatal:
                return DialogIconType.Error;
            default:
                throw new ArgumentOutOfRangeException(nameof(level), level, null);
            }
        }

        public static bool IsModuleInstallOptionEnabled(this ModuleInstallOptions options, ModuleInstallOptions testOption)
        {
            // Enum.HasFlag is true only when every bit of testOption is set in options, and it is
            // always true when testOption is zero.
            return options.HasFlag(testOption);
        }

        /// <summary>
        /// Each service method maps to the claim type checked for it; None maps to ClaimType.None,
        /// and any unlisted method throws.
        /// </summary>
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
            case MADMethod.RouteRadiatorConnections:
                return ClaimType.RadiatorConnectionsRoute;
            case MADMethod.RouteUnderfloorHeating:
                return ClaimType.UnderfloorHeatingRoute;
            default:
                throw new ArgumentOutOfRangeException(nameof(method), method, null);
            }
        }

        public static bool IsActionRequired(this HandleErrorStatus status)
        {
            return status == HandleErrorStatus.ActionRequired;
        }

        /// <summary>
        /// Successful and Failed both count as performed; ActionRequired and any other status do
        /// not.
        /// </summary>
        public static bool IsActionPerformed(this HandleErrorStatus status)
        {
            return status == HandleErrorStatus.Successful ||
                   status == HandleErrorStatus.Failed;
        }
    }
}
