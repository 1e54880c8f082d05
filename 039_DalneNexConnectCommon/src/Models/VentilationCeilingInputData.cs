/*
 * Plain data holder for airflow totals of extract devices, supply devices and ozonators, plus the
 * area's length and width.
 */
namespace DalneNex.Connect.Common.Models
{
    public class VentilationCeilingInputData
    {
        public double ExtractDevicesAirflow { get; set; }
        public double SupplyDevicesAirflow { get; set; }
        public double OzonatorsAirflow { get; set; }
        public double AreaLength { get; set; }
        public double AreaWidth { get; set; }
    }
}
