/*
 * Maps the viewer mode carried in routing metadata onto the UI mode the radiator-connections
 * viewer opens in.
 */
using System;
using BelviLix.AutoDesign.Models.Enums;
using RadiatorConnections.UI.Enums;

namespace BelviLix.AutoDesign.Viewer.Extensions
{
    internal static class EnumExtensions
    {
        public static UIMode ToUIMode(this ViewerMode mode)
        {
            // Invisible maps to Automatic rather than to a hidden mode; any value outside these
            // four cases, such as a cast integer, throws ArgumentOutOfRangeException.
            return mode switch
            {
                ViewerMode.Invisible => UIMode.Automatic,
                ViewerMode.DesignateRoutes => UIMode.DesignateRoutes,
                ViewerMode.ModifyRoutes => UIMode.ModifyRoutes,
                ViewerMode.DisplayResults => UIMode.DisplayResults,
                _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null),
            };
        }


    }
}
