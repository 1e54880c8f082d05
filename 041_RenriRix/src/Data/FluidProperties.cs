/*
 * Plain data holders for a fluid description, its property rows by temperature, and its
 * temperature and fraction limits, each exposed through its matching interface.
 */
using RenriRix.Interfaces;


namespace RenriRix.Data
{
    public class FluidProperties : IFluidProperties
    {
        public string ShortName { get; set; }
        public string FluidName { get; set; }
        public Property[] Properties { get; set; }
        /// <summary>
        /// Nothing here ties SelectedProperty to an element of Properties or keeps Fraction within
        /// FractionRange; any such rule is left to the code that fills these objects.
        /// </summary>
        public Property SelectedProperty { get; set; }
        public TemperatureLimit TemperatureLimit { get; set; }
        public bool IsIncompressibleSolution { get; set; }
        public double FreezingTemperature { get; set; }
        public FractionLimit FractionRange { get; set; }
        public double Fraction { get; set; }
    }
    public class Property : IProperty
    {
        public double Temperature { get; set; }
        public double SpecificHeat { get; set; }
        public double DynamicViscosity { get; set; }
        public double Density { get; set; }
    }
    public class TemperatureLimit : ITemperatureLimit
    {
        public double MinTemperature { get; set; }
        public double MaxTemperature { get; set; }
    }
    public class FractionLimit : IFractionLimit
    {
        public double MinFraction { get; set; }
        public double MaxFraction { get; set; }
    }
}
