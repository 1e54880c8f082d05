/*
 * Flat data holder for editing a hood; InstallationType here is a plain int, unlike the enum used
 * in MainHoodData.
 */
namespace DalneNex.Connect.Common.Models
{
    public class HoodEditData
    {
        public string ProductCode { get; set; }

        public double ExtractAirflow { get; set; }

        public double SupplyAirflow { get; set; }

        public string QmodelParams { get; set; }

        public int InstallationType { get; set; }

        public string StoredEditData { get; set; }
    }
}
