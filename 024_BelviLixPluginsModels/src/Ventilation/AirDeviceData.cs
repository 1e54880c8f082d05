// Air-device performance data of the product models: connection dimensions, pressure-drop curves and sound points as read from and written to the product database.
namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>Connection dimensions (mm; D2 0 for a round connection) and the flow and pressure range of a device.</summary>
    public class AirDeviceDimData
    {
        public AirDeviceDimData()
        {
        }

        public AirDeviceDimData(AirDeviceDimData dimData)
        {
            Function = dimData.Function;
            D1 = dimData.D1;
            D2 = dimData.D2;
            FlowMin = dimData.FlowMin;
            FlowMax = dimData.FlowMax;
            DpMin = dimData.DpMin;
            DpMax = dimData.DpMax;
        }

        public short Function { get; set; }
        public short D1 { get; set; }
        public short D2 { get; set; }
        public float FlowMin { get; set; }
        public float FlowMax { get; set; }
        public float DpMin { get; set; }
        public float DpMax { get; set; }
    }

    /// <summary>A sound point: flow, pressure drop and the sound power per octave band from 63 Hz to 8 kHz.</summary>
    public class QvDpLwPoint
    {
        public float Flow { get; set; }
        public float Dp { get; set; }
        public float Lw63 { get; set; }
        public float Lw125 { get; set; }
        public float Lw250 { get; set; }
        public float Lw500 { get; set; }
        public float Lw1000 { get; set; }
        public float Lw2000 { get; set; }
        public float Lw4000 { get; set; }
        public float Lw8000 { get; set; }
    }

    /// <summary>The pressure-drop reference point of a device at one damper adjustment.</summary>
    public class ADpCurve
    {
        public float Adjustment { get; set; }
        public float FlowRef { get; set; }
        public float DpRef { get; set; }
    }

    /// <summary>The sound attenuation per octave band at one damper adjustment.</summary>
    public class ADlw
    {
        public float Adjustment { get; set; }
        public float Lw63 { get; set; }
        public float Lw125 { get; set; }
        public float Lw250 { get; set; }
        public float Lw500 { get; set; }
        public float Lw1000 { get; set; }
        public float Lw2000 { get; set; }
        public float Lw4000 { get; set; }
        public float Lw8000 { get; set; }
    }
}
