// The ventilation work of a platform (AutoCAD: BelviLix.Plugins.CAD.Ventilation.VentilationCADService): inserting, reading and updating ventilation products in its drawing.
using System.Collections.Generic;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.Services
{
    /// <summary>
    /// Insert methods return what was inserted (empty when nothing was). A platform overrides what it supports;
    /// the others insert, read and select nothing (empty, null, false), and GetAirDevice reports a cancel.
    /// </summary>
    public abstract class VentilationService
    {
        public virtual AirDevice GetAirDevice(out bool cancelled, out bool dontShowMessageBox, string prompt)
        {
            cancelled = true;
            dontShowMessageBox = false;
            return null;
        }

        /// <summary>The platform's level of a floor (Revit); platforms without levels give empty.</summary>
        public virtual string GetLevel(string floorId) => string.Empty;

        public virtual string InsertAirDevice(AirDevice device, InsertMode insertMode, InsertProductsViewConfig viewConfig, List<BelviLixProjectSystem> pipingSystems = null) => string.Empty;

        public virtual string InsertAirDevice(ClimateBeam climateBeam, bool showInsertView) => string.Empty;

        public virtual string InsertAirDevicePackage(AirDevicePackage package) => string.Empty;

        public virtual string InsertDuctAccessory(AirDevice accessory, InsertProductsViewConfig viewConfig, bool isDuctFan) => string.Empty;

        public virtual bool InsertMultipleProducts(ProductsList products, InsertProductsViewConfig viewConfig) => false;

        public virtual string InsertSilencer(Silencer silencer) => string.Empty;

        public virtual DuctData ReadDuctData(string prompt) => null;

        public virtual FanDuctData ReadFanDuctData(string prompt, bool bendIsAllowed) => null;

        public virtual AirDeviceVariant SelectDuctFanForUpdate(ref FanDuctData originalDuctData) => null;

        public virtual ProductSet SelectProductsToUpdate() => null;

        public virtual string UpdateDevice(AirDeviceInstance origInstance, AirDeviceInstance newInstance, AirDevice device) => string.Empty;

        public virtual string ReplaceDevice(AirDeviceInstance origInstance, AirDeviceInstance newInstance, AirDevice device) => string.Empty;
    }
}
