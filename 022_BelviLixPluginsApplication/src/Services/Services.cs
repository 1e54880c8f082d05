// The platform services of the plug-in applications (VentilationService stands in 025, beside the AutoCAD one 031 creates): each inserts, updates or reads products in the drawing of its platform (AutoCAD in 023).
using System.Collections.Generic;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Hood;
using BelviLix.Plugins.Models.Provision;
using BelviLix.Plugins.Models.Pump;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using ShuntModel = BelviLix.Plugins.Models.Shunt.Shunt;
using BelviLix.Plugins.Models.Shunt;

namespace BelviLix.Plugins.Services
{
    /// <summary>Spaces (rooms) and the products placed in them.</summary>
    public abstract class SpaceService
    {
        public abstract SpaceProject SpaceSelection(string prompt, bool singleOnly = false, RoomSelectionType selType = RoomSelectionType.Undefined, double roomHeight = 0d, SupportedRoomShapes allowedRoomShapes = SupportedRoomShapes.All, bool showErrorMessageForDisallowedShapes = false);
        /// <summary>The spaces the platform's own model holds (Revit); platforms without spaces give null.</summary>
        public virtual SpaceProject ReadSpacesFromActiveProject() => null;
        public abstract string PlaceAirDevice(Space space, AirDevice airDevice, ProductInstance productInstance, VentilationService ventilationService);
        public abstract string UpdateDevice(AirDeviceInstance origInst, AirDeviceInstance newInst, AirDevice newDevice, VentilationService ventilationService, Space space);
        public abstract string ReplaceDevice(Space space, ProductInstance origInstance, ProductInstance newInstance, AirDevice newDevice, VentilationService ventilationService);
        public abstract bool DeleteDevice(Space space, ProductInstance productInstance);
        public abstract bool ShowInsertProductsView(SpaceProject customerSpaceProject, object viewConfig = null, List<BelviLixProjectSystem> selectedSystems = null, PlatformSettings settings = null);
    }

    /// <summary>Shunt units in the drawing and the pipe data of their circuits.</summary>
    public abstract class ShuntService
    {
        public abstract bool InsertShunt(ShuntModel shunt);
        public abstract PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2, List<string> systemIds);
        public abstract SecondaryCircuit ReadSecCircuitPipeData(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2);
        public abstract double? ReadPrimCircuitPipeData(List<BelviLixProjectSystem> systems);
        public abstract void UpdateShuntData(ref ShuntModel shunt, List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2);
        public abstract void UpdateShuntPressureReq(ref ShuntModel shunt, double? primaryPressure);
        public abstract bool UpdateShuntUnit(ShuntModel belviLixShunt, ShuntModel updatedShunt);
        public abstract bool ReplaceShuntUnit(ShuntModel belviLixShunt, ShuntModel updatedShunt);

        /// <summary>
        /// Brings a drawing shunt up to the recalculated one: -2 when nothing changed, 3 when the same product
        /// was updated in place, 2 when another product replaced it, -1 when that failed.
        /// </summary>
        public virtual int UpdateSingleShunt(ShuntModel belviLixShunt, ShuntModel updatedShunt, out string resultMessage)
        {
            if (belviLixShunt.Equals(updatedShunt))
            {
                resultMessage = "Shunt unit is up to date.";
                return -2;
            }
            if (belviLixShunt.ProductDataComparison(updatedShunt))
            {
                bool updated = UpdateShuntUnit(belviLixShunt, updatedShunt);
                resultMessage = updated ? "Shunt unit updated." : "Shunt unit update failed.";
                return updated ? 3 : -1;
            }
            bool replaced = ReplaceShuntUnit(belviLixShunt, updatedShunt);
            resultMessage = replaced ? "Shunt unit replaced." : "Shunt unit replace failed.";
            return replaced ? 2 : -1;
        }

        /// <summary>A secondary circuit without a sizing pressure or flow has not been balanced; the shunt cannot be sized for it.</summary>
        protected virtual void CheckSecCircuitBalancing(double pressure, double flow)
        {
            if (pressure <= 0 || flow <= 0)
                throw new System.Exception("The secondary circuit is not balanced. Run the balancing calculation first.");
        }

        /// <summary>UpdateSingleShunt for each drawing shunt and its recalculated shunt, in order.</summary>
        public virtual List<int> UpdateMultipleShunts(List<ShuntModel> belviLixShunts, List<ShuntModel> updatedShunts)
        {
            var results = new List<int>();
            for (int i = 0; i < belviLixShunts.Count && i < updatedShunts.Count; i++)
                results.Add(UpdateSingleShunt(belviLixShunts[i], updatedShunts[i], out _));
            return results;
        }
    }

    /// <summary>Pumps and piping systems. A platform overrides what it supports; the others give nothing (empty, null).</summary>
    public abstract class PipingService
    {
        public virtual List<BelviLixProjectSystem> GetHeatingAndCoolingSystems() => new List<BelviLixProjectSystem>();
        public virtual PumpPipeworkData ReadPumpPipeData(List<BelviLixProjectSystem> systems) => null;
        public virtual string InsertPump(Pump pump) => string.Empty;
        /// <summary>The product code of the pump the user picks, or empty.</summary>
        public virtual string PumpSelection(string prompt) => string.Empty;
    }

    public abstract class ProvisionService
    {
        public abstract ProvisionForVoids GetProvisions(bool selectSingle);
        public abstract string InsertProvisionProduct(ProvisionForVoids provisionForVoids, ProvisionProducts provisionProducts);
    }

    public abstract class HoodService
    {
        public abstract string InsertHood(Hood hood);
    }
}
