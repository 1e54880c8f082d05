/*
 * Data holder for one hood device's airflow, position, device type, flow balance value and
 * instance id.
 */
using Newtonsoft.Json;

namespace DalneNex.Connect.Common.Models
{
    public class HoodDevice
    {
        public double Airflow { get; set; }

        public double YPos { get; set; }

        public HoodDeviceType DeviceType { get; set; }

        public double SpecificFlowBalanceCalc { get; set; }

        public string UniqueInstanceId { get; set; }

        /// <summary>
        /// Untyped object, left out of JSON by JsonIgnore.
        /// </summary>
        [JsonIgnore]
        public object FamilySymbol { get; set; }
    }
}
