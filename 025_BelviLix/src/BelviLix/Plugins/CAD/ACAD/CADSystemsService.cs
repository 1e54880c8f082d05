using System.Collections.Generic;
using BelviLix.Plugins.MagiCOM;

namespace BelviLix.Plugins.CAD.ACAD
{
    /// <summary>The systems of the open BelviLix project.</summary>
    public static class CADSystemsService
    {
        public static List<BelviLixProjectSystem> GetVentilationSystems()
        {
            return MagiComUtils.GetMagiComUtilsInstance().GetSystems(MagiComUtils.SystemTypeName.ductwork);
        }

        /// <summary>The heating and cooling (water-borne) systems of the project.</summary>
        public static List<BelviLixProjectSystem> GetPipingHeatingAndCoolingSystems()
        {
            return MagiComUtils.GetMagiComUtilsInstance().GetSystems(MagiComUtils.SystemTypeName.heating);
        }
    }
}
