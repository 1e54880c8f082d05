using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Services
{
    /// <summary>Ventilation work of a platform: inserting an outdoor/exhaust air device package.</summary>
    public abstract class VentilationService
    {
        public abstract void InsertAirDevicePackage(AirDevicePackage package);
    }
}
