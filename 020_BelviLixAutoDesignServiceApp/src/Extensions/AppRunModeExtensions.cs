using BelviLix.AutoDesign.ServiceApp.Enums;

namespace BelviLix.AutoDesign.ServiceApp.Extensions
{
    public static class AppRunModeExtensions
    {
        /// <summary>
        /// True while no run mode has been chosen.
        /// </summary>
        public static bool IsUndefined(this AppRunMode mode) => mode == AppRunMode.Unknown;
    }
}
