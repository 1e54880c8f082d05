// Settings of the CAD platform the plug-in runs on, and the units and language read from the add-on.
namespace BelviLix.Plugins.Common
{
    public class PlatformSettings
    {
        public string Platform { get; set; }
        public string PlatformVersion { get; set; }
        public string PlatformVersionBuild { get; set; }
        public Language Language { get; set; } = new Language();

        /// <summary>True when the add-on answers; then BelviLixVersion and the units are read from it.</summary>
        public bool BelviLix { get; set; }
        public int BelviLixVersion { get; set; }

        public FlowUnit AirFlowUnit { get; set; } = new FlowUnit();
        public FlowUnit PipingLiquidFlowUnit { get; set; } = new FlowUnit();
        public PressureUnit PipingLiquidPressureUnit { get; set; } = new PressureUnit();
        public TemperatureUnit PipingLiquidTemperatureUnit { get; set; } = new TemperatureUnit();
        public FlowUnit WaterLiquidFlowUnit { get; set; } = new FlowUnit();
        public PressureUnit WaterLiquidPressureUnit { get; set; } = new PressureUnit();
        public TemperatureUnit WaterLiquidTemperatureUnit { get; set; } = new TemperatureUnit();
        public FlowUnit SprinklerLiquidFlowUnit { get; set; } = new FlowUnit();
        public PressureUnit SprinklerLiquidPressureUnit { get; set; } = new PressureUnit();
        public TemperatureUnit SprinklerLiquidTemperatureUnit { get; set; } = new TemperatureUnit();

        public bool IsAutoCad => Platform == "AutoCAD";
        public bool IsRevit => Platform == "Revit";

        /// <summary>Revit with the add-on (MC) loaded, or without it.</summary>
        public bool IsRevitWithMc => IsRevit && BelviLix;
        public bool IsRevitWithoutMc => IsRevit && !BelviLix;

        /// <summary>Platform name and version, as the statistics record it.</summary>
        public string PlatformId => Platform;

        /// <summary>Makes the water or sprinkler units the piping units when a product is for such a system.</summary>
        public void SetSystemTypeSpecificUnits(MagiDefines.EWA_SystemType systemType)
        {
            if (systemType == MagiDefines.EWA_SystemType.SystemType_Water)
            {
                PipingLiquidFlowUnit = WaterLiquidFlowUnit;
                PipingLiquidPressureUnit = WaterLiquidPressureUnit;
                PipingLiquidTemperatureUnit = WaterLiquidTemperatureUnit;
            }
            else if (systemType == MagiDefines.EWA_SystemType.SystemType_Sprinkler)
            {
                PipingLiquidFlowUnit = SprinklerLiquidFlowUnit;
                PipingLiquidPressureUnit = SprinklerLiquidPressureUnit;
                PipingLiquidTemperatureUnit = SprinklerLiquidTemperatureUnit;
            }
        }
    }

    /// <summary>Unit symbol (Value, e.g. "l/s") and its label (Name, e.g. "Liters per second").</summary>
    public class FlowUnit
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }

    public class PressureUnit
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }

    public class TemperatureUnit
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Language code (Value, e.g. "en") and its name.</summary>
    public class Language
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }
}
