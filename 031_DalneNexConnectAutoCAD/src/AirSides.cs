/*
 * Sorts the duct systems of an air handling unit into a supply side and an extract side, then
 * reads each system's sizing values back by type. AddSystem picks the side from the system type,
 * and the getters on each AirSide look up the first system stored with the type asked for.
 */
using System.Collections.Generic;
using System.Linq;
using static BelviLix.Plugins.MagiDefines;

namespace DalneNex.Connect.AutoCAD
{
    /// <summary>
    /// The duct systems found on the two sides of an air handling unit: the supply side (outdoor
    /// and supply air) and the extract side (extract and exhaust air), each system with its sizing
    /// air flow (l/s) and pressure (Pa).
    /// </summary>
    public class AirSides
    {
        public AirSide SupplyAirSide { get; } = new AirSide();

        public AirSide ExtractAirSide { get; } = new AirSide();

        public bool ContainsSystem(string systemId) => SupplyAirSide.Contains(systemId) || ExtractAirSide.Contains(systemId);

        /// <summary>
        /// Supply and outdoor systems go to SupplyAirSide, and extract and exhaust systems to
        /// ExtractAirSide. Any other type is dropped. Ids are not checked for duplicates, so
        /// callers that need unique ids test ContainsSystem first.
        /// </summary>
        public void AddSystem(string systemId, EWA_SystemType systemType, double airflow, double pressure)
        {
            switch (systemType)
            {
                case EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY:
                case EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR:
                    SupplyAirSide.Systems.Add(new AirSystem { Id = systemId, Type = systemType, Airflow = airflow, Pressure = pressure });
                    break;
                case EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT:
                case EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST:
                    ExtractAirSide.Systems.Add(new AirSystem { Id = systemId, Type = systemType, Airflow = airflow, Pressure = pressure });
                    break;
            }
        }

        /// <summary>
        /// One duct system, holding the airflow in l/s and the pressure in Pa that were passed to
        /// AddSystem.
        /// </summary>
        public class AirSystem
        {
            public string Id { get; set; }
            public EWA_SystemType Type { get; set; }
            public double Airflow { get; set; }
            public double Pressure { get; set; }
        }

        public class AirSide
        {
            public List<AirSystem> Systems { get; } = new List<AirSystem>();

            /// <summary>
            /// Ids are compared with string equality, so a null id matches only a system stored
            /// with a null id.
            /// </summary>
            public bool Contains(string systemId) => Systems.Any(s => s.Id == systemId);

            public bool SystemFound(EWA_SystemType systemType) => Systems.Any(s => s.Type == systemType);

            /// <summary>
            /// The first system of the type wins, in the order they were added. For example, supply
            /// systems of 200 and 300 l/s give 200, and a side with no such system gives 0.
            /// </summary>
            private double Airflow(EWA_SystemType type) => Systems.Where(s => s.Type == type).Select(s => s.Airflow).DefaultIfEmpty(0).First();

            /// <summary>
            /// Pressure follows the same first-match rule as Airflow, with 0 when no system of the
            /// type exists.
            /// </summary>
            private double Pressure(EWA_SystemType type) => Systems.Where(s => s.Type == type).Select(s => s.Pressure).DefaultIfEmpty(0).First();

            public double GetSupplySystemAirFlow() => Airflow(EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY);

            public double GetSupplySystemPressureDrop() => Pressure(EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY);

            /// <summary>
            /// Outdoor systems live on the supply side, so this is only non-zero when called on
            /// SupplyAirSide.
            /// </summary>
            public double GetOutdoorSystemPressureDrop() => Pressure(EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR);

            public double GetExtractSystemAirFlow() => Airflow(EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT);

            public double GetExtractSystemPressureDrop() => Pressure(EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT);

            /// <summary>
            /// Exhaust systems are stored on ExtractAirSide, so this getter only finds one there.
            /// </summary>
            public double GetExhaustSystemPressureDrop() => Pressure(EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST);
        }
    }
}
