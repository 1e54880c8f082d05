namespace UnderfloorHeating.BL.Models
{
    public class SizingCriteria
    {
        /// <summary>
        /// Units are given per field. CalculateVelocity takes flow in l/s and diameter in mm in the
        /// same units.
        /// </summary>
        public int MaxFlow { get; set; } //Liter per second

        public int Diameter { get; set; } //Millimeter

        public double MaxVelocity { get; set; } //Meters per second
    }
}
