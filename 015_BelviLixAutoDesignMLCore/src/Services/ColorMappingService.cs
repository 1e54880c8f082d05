using BelviLix.AutoDesign.Models.Enums;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.ML.Core.Services
{
    /// <summary>
    /// Name-based environment element to color mapping service.
    /// </summary>
    internal class ColorMappingService
    {
        /// <summary>
        /// Returns the RGB value of corresponding type.
        /// </summary>
        public (int, int, int) GetColor(string type)
        {
            // Lookup order matters only if a name appears in more than one table; the first match
            // wins, so rooms take precedence over obstacles, terminals and routes.
            if (roomTypeToColorDictionary.TryGetValue(type, out var colorRoom)) return colorRoom;
            if (obstacleTypeToColorDictionary.TryGetValue(type, out var colorObstacle)) return colorObstacle;
            if (terminalTypeToColorDictionary.TryGetValue(type, out var colorTerminal)) return colorTerminal;
            // Route keys are not bare enum names: the fit-obstacle entry only matches the literal
            // "Routing-" prefix plus the enum name.
            if (routeTypeToColorDictionary.TryGetValue(type, out var colorRoute)) return colorRoute;
            // Unknown or unmapped names are drawn black, the same as the background, so they leave
            // no trace in the image.
            return Black;
        }

        /// <summary>
        /// Returns the RGB value of corresponding room type.
        /// </summary>
        public (int, int, int) GetRoomColor(string type)
        {
            // Unlike GetColor, this looks only at room names; an obstacle or terminal name here
            // returns black.
            if (roomTypeToColorDictionary.TryGetValue(type, out var color)) return color;
            return Black;
        }

        /// <summary>
        /// Returns the RGB value of corresponding obstacle type.
        /// </summary>
        public (int, int, int) GetObstacleColor(string type)
        {
            if (obstacleTypeToColorDictionary.TryGetValue(type, out var color)) return color;
            return Black;
        }

        /// <summary>
        /// Returns the RGB value of corresponding terminal type.
        /// </summary>
        public (int, int, int) GetTerminalColor(string type)
        {
            if (terminalTypeToColorDictionary.TryGetValue(type, out var color)) return color;
            return Black;
        }

        #region Constants

        /// <summary>
        /// Shared default color; every table maps its Default entry to it, so defaults are
        /// indistinguishable from empty space.
        /// </summary>
        private static (int Red, int Green, int Blue) Black = (0, 0, 0);

        /// <summary>
        /// Dictionary to map RoomType to RGB Values for image creation.
        /// </summary>
        private static Dictionary<string, (int Red, int Green, int Blue)> roomTypeToColorDictionary = new()
        {
            { RoomType.Default.ToString(),          Black },
            { RoomType.Kitchen.ToString(),          (144, 238, 144) },  // Light Green
            { RoomType.LivingRoom.ToString(),       (  0, 100,   0) },  // Dark Green
            { RoomType.Bedroom.ToString(),          (255, 215,   0) },  // Gold
            { RoomType.Office.ToString(),           (255, 255,   0) },  // Neon Yellow
            { RoomType.Bathroom.ToString(),         (  0, 255, 255) },  // Aqua
            { RoomType.Corridor.ToString(),         (255, 140,   0) },  // Dark Orange
            { RoomType.Technical.ToString(),        (128, 128, 128) },  // Gray
            { RoomType.Storage.ToString(),          (147, 112, 219) },  // Medium Orchid
            { RoomType.ColdStorage.ToString(),      (238, 130, 238) },  // Violet
            { RoomType.ClassifiedRoom.ToString(),   (165,  42,  42) },  // Brown
        };

        /// <summary>
        /// Dictionary to map ObstacleType to RGB Values for image creation.
        /// </summary>
        private static Dictionary<string, (int Red, int Green, int Blue)> obstacleTypeToColorDictionary = new()
        {
            { ObstacleType.Default.ToString(),      Black },
            { ObstacleType.Chimney.ToString(),      (255, 255, 255) },
            { ObstacleType.ElectricWindow.ToString(),(255, 255, 255) },
            { ObstacleType.Stair.ToString(),         (255, 255, 255) },
            { ObstacleType.ClosedStair.ToString(),  (255,   0,   0) },
            { ObstacleType.Elevator.ToString(),     (255,   0,   0) },
        };

        /// <summary>
        /// Dictionary to map RouteTypeConstain to RGB Values for image creation.
        /// </summary>
        private static Dictionary<string, (int Red, int Green, int Blue)> routeTypeToColorDictionary = new()
        {
            { RouteType.Wall.ToString(),                    Black },
            { $"Routing-{RouteType.FitObstacle}",           (210, 105, 30 ) },     // Chocolate
        };

        /// <summary>
        /// Dictionary to map TerminalType to RGB Values for image creation.
        /// </summary>
        private static Dictionary<string, (int Red, int Green, int Blue)> terminalTypeToColorDictionary = new()
        {
            { TerminalType.Default.ToString(),      Black },
            { TerminalType.Start.ToString(),        (255,   0,   0) },     // Red for start
        };

        #endregion
    }
}
