// Shared settings and choices of the plug-in commands: the columns of the insert-products view, how rooms are selected and which shapes are allowed, and the system kinds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Common
{
    /// <summary>Which columns and buttons the insert-products view shows.</summary>
    public class InsertProductsViewConfig
    {
        public bool ShowUpdateProductColumns { get; set; }
        public bool ShowSymbolSelection { get; set; }
        public bool ShowSpaceColumn { get; set; }
        public bool ShowProductsToDelete { get; set; }
        public bool ShowOperationColumn { get; set; }
        public bool ShowAirflowArrowSelection { get; set; }
        public bool ShowSystemSelectionColumn { get; set; }
        public bool ShowAirflowColumn { get; set; }
        public bool ShowUserCodeColumn { get; set; }
        public bool ShowDefaultSystemButton { get; set; }
    }

    [Flags]
    public enum SupportedRoomShapes
    {
        Rectangle = 1,
        Polygons = 2,
        Areas = 4,
        RectAndPolygon = Rectangle | Polygons,
        All = Rectangle | Polygons | Areas
    }

    public enum PluginSystemTypes
    {
        SupplyAir,
        ExtractAir,
        DuctSystem,
        HeatingSupply,
        HeatingReturn,
        CoolingSupply,
        CoolingReturn
    }

    public enum InsertMode
    {
        Insert,
        InsertWithInfo
    }

    /// <summary>Room settings stored on a space.</summary>
    [XmlRoot("room_settings")]
    public class RoomSettings
    {
        /// <summary>The settings that hold for all the rooms: the first room's settings; null when there are none.</summary>
        public RoomSettings Validate(List<RoomSettings> roomSettings)
        {
            return roomSettings?.FirstOrDefault(settings => settings != null);
        }
    }
}
