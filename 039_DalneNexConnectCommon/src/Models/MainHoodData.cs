/*
 * Flat data holder for the main hood: airflow, size, installation type, insertion point, position
 * and installation height, stored edit data, and four chamber K values.
 */
namespace DalneNex.Connect.Common.Models
{
    public class MainHoodData
    {
        public double Airflow { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public KitchenHood.eInstallationType InstallationType { get; set; }

        public HoodDeviceType DeviceType { get; set; }

        public double YPos { get; set; }

        public string HoodText { get; set; }

        public KitchenHood.eInsertionPoint InsertionPoint { get; set; }

        public double InstallationHeight { get; set; }

        public string StoredEditData { get; set; }

        /// <summary>
        /// The chamber K values are held as strings, not numbers.
        /// </summary>
        public string ExhaustChamber1KValue { get; set; }

        public string ExhaustChamber2KValue { get; set; }

        public string SupplyChamber1KValue { get; set; }

        public string SupplyChamber2KValue { get; set; }
    }
}
