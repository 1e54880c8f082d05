/*
 * Plain settable implementations of the fluid interfaces: a fluid with a table of Property rows
 * giving specific heat, viscosity and density at a temperature, plus a temperature limit, a
 * fraction range, a freezing temperature and a current fraction. Nothing here checks Fraction
 * against FractionRange or ties SelectedProperty to an element of Properties.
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
        /// A separate reference rather than an index into Properties.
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
        public double MinTemperature { get;set; }
        public double MaxTemperature { get; set; }
    }

    public class FractionLimit : IFractionLimit
    {
        public double MinFraction { get; set; }
        public double MaxFraction { get; set; }
    }
}
