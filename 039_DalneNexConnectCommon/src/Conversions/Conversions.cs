using System.Collections.Generic;
using System.Linq;
using BelviLix.Plugins;

namespace DalneNex.Connect.Common.Conversions
{
    /// <summary>The project's systems in the form the selection tool takes as operation data.</summary>
    public static class Conversions
    {
        public static List<object> VentilationSystems(List<BelviLixProjectSystem> systems)
        {
            return (systems ?? new List<BelviLixProjectSystem>())
                .Select(s => (object)new { Id = s.ID, s.Name, s.UserCode, SystemType = (int)s.SystemType }).ToList();
        }

        /// <summary>The project's radiator settings as the selection tool takes them.</summary>
        public static object ProjectPipingHeatingRadiator(this double roomTemperature)
        {
            return new { RoomTemperature = roomTemperature };
        }

        public static List<object> PipingHeatingSystems(this List<BelviLixProjectSystem> systems, string platform)
        {
            return (systems ?? new List<BelviLixProjectSystem>())
                .Select(s => (object)new { Id = s.ID, s.Name, s.UserCode, s.SupplyTemp, s.ReturnTemp, s.TransferMediaName, Platform = platform }).ToList();
        }
    }
}
