/*
 * Fills a connection description with the AutoCAD plugin's defaults: fixed application and
 * language values, a platform tag built from the running AutoCAD year, presentation units for
 * ventilation and piping, and family rather than size database creation. Radiator units, the
 * manufacturer filter and the operation fields start null.
 */
using RenriRix;
using RenriRix.Data;
using BelviLix.Plugins.CAD.Utils;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;

namespace DalneNex.Connect.AutoCAD
{
    public class ConnectionSettings : ZenbeRixionInfo
    {
        public ConnectionSettings()
        {
            this.Application = "belvilix";
            this.AppVersion = "MC181";
            // If GetAutoCADYear returns 2020, for example, the platform becomes "autocad_2020".
            this.Platform = string.Format("autocad_{0}", ACADUtils.GetAutoCADYear());
            this.PluginVersion = string.Empty;
            this.Language = "en-GB";
            this.MarketArea = string.Empty;
            // These two values are the ones FinalizeProductDataDataStream writes back after its
            // temporary swap.
            this.CreateFamilyDatabase = true;
            this.CreateSizeDatabase = false;
            this.VentilationUnits = new RenriRix.Data.PresentationUnits()
            {
                DpUnit = MagiQpdSrv.unitId.unit_pa,
                QvUnit = MagiQpdSrv.unitId.unit_lps,
                VeUnit = MagiQpdSrv.unitId.unit_mps
            };
            this.PipingUnits = new RenriRix.Data.PresentationUnits()
            {
                DpUnit = MagiQpdSrv.unitId.unit_mwc,
                QvUnit = MagiQpdSrv.unitId.unit_lps,
                VeUnit = MagiQpdSrv.unitId.unit_mps
            };
            this.RadiatorUnits = null;
            this.ManufacturerFilter = null;
            this.OperationName = null;
            this.OperationData = null;
        }
    }
}
