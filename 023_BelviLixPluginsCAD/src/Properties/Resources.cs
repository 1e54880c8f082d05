// The strings of Resources.resx, read through its resource manager.
using System.Globalization;
using System.Resources;

namespace BelviLix.Plugins.CAD.Properties
{
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("BelviLix.Plugins.CAD.Properties.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        internal static string FirstCornerSelectText => ResourceManager.GetString(nameof(FirstCornerSelectText), Culture);
        internal static string SecondCornerSelectText => ResourceManager.GetString(nameof(SecondCornerSelectText), Culture);
        internal static string RoomBorderSelectionText => ResourceManager.GetString(nameof(RoomBorderSelectionText), Culture);
        internal static string InvalidRoomShapeText => ResourceManager.GetString(nameof(InvalidRoomShapeText), Culture);
    }
}
