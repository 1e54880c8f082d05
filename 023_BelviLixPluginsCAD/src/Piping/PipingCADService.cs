// The AutoCAD piping service: the heating and cooling systems of the open BelviLix project, and pumps placed into its pipes.
using System;
using System.Collections.Generic;
using BelviLix.Plugins.CAD.ACAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.CAD.Ventilation;
using BelviLix.Plugins.MagiCOM;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Pump;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Services;
using BelviLix.Plugins.TorleTro.CLI;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace BelviLix.Plugins.CAD.Piping
{
    public class PipingCADService : PipingService
    {
        private readonly MagiComUtils magiComUtils = MagiComUtils.GetMagiComUtilsInstance();

        public override List<BelviLixProjectSystem> GetHeatingAndCoolingSystems()
        {
            return CADSystemsService.GetPipingHeatingAndCoolingSystems();
        }

        /// <summary>
        /// The pipework data at the pipe the user picks for the pump, which must be a pipe of one of the systems:
        /// its system, sizing flow and total pressure, and the system's supply temperature. Null when the user cancels.
        /// </summary>
        public override PumpPipeworkData ReadPumpPipeData(List<BelviLixProjectSystem> systems)
        {
            var pipeNames = new List<string> { MagiComUtils.PartNamePipe, MagiComUtils.PartNameOpenEnd };
            while (true)
            {
                SelectObjectsRetVal returnValue = SelectObjectsRetVal.Init;
                AcadHandlesList handles = ACADUtils.SelectObjects("Select the pipe for the pump", ref returnValue, true);
                if (returnValue == SelectObjectsRetVal.RTCAN)
                    return null;

                string handle = returnValue == SelectObjectsRetVal.RTNORM ? handles[0] : null;
                BelviLixProjectSystem system = handle == null ? null : systems.Find(projectSystem => projectSystem.ID == magiComUtils.GetPartSystemId(handle));
                if (system != null && magiComUtils.IsPartOfName(handle, pipeNames))
                {
                    return new PumpPipeworkData
                    {
                        SystemUniqueId = system.ID,
                        Flow = magiComUtils.GetPartAttribute<double>(handle, "/part/qv_sizingflow/ls"),
                        PressureDrop = magiComUtils.GetPartAttribute<double>(handle, "/part/ptot_sizingflow/pa"),
                        SupplyTemp = system.Temp1,
                        PumpSystemType = system.SystemTypeID
                    };
                }
                CoreApplication.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nThe object is not a pipe of a piping system.\n");
            }
        }

        /// <summary>
        /// Adds the pump to the BelviLix project from a temporary product database and has the add-on insert it
        /// (-MAGIINSPROD) where the user picks, in the system of its pipe data; the pump's XML is kept on the part.
        /// The part's handle, empty when nothing was inserted.
        /// </summary>
        public override string InsertPump(Pump pump)
        {
            var qpdManager = new QPDManager("AutoCAD");
            qpdManager.OpenTempDb(ref pump);
            qpdManager.CreatePumpRecords(pump);
            qpdManager.CloseDB();

            PumpVariant variant = pump.GetSelectedVariant();
            string handle = string.Empty;
            if (magiComUtils.AddDeviceToBelviLixProject(pump.QpdTempFileName, pump.Class, variant.UserCode, pump.ID, variant.ID) == 0)
            {
                // The add-on's command returns no handle: the part is the one added after the last object, with the pump's user code.
                var lastAdded = ACADUtils.GetLastObjectId();
                AcadCommand.BelviLixInstallProduct(pump.QpdTempFileName, pump.Class, variant.ID);
                handle = VentilationCADService.GetHandleOfInsertedProduct(lastAdded, null, variant.UserCode);
            }
            qpdManager.DeleteDB(pump.QpdTempFileName);
            if (!AcadHandlesList.IsRealAcadHandle(handle))
                return string.Empty;

            if (!string.IsNullOrEmpty(variant.SystemUniqueId))
                magiComUtils.SetPartAttribute(handle, "/part/system/id", variant.SystemUniqueId);
            XDataUtils.SetXrecord(handle, CustomerSpecificData.XRecordApplicationName, CustomerSpecificData.XRecordVariableName, XmlSerializeUtils.SerializeObject(pump));
            return handle;
        }

        /// <summary>The product code of the pump the user picks, a part holding a pump that InsertPump placed; empty for any other pick.</summary>
        public override string PumpSelection(string prompt)
        {
            SelectObjectsRetVal returnValue = SelectObjectsRetVal.Init;
            AcadHandlesList handles = ACADUtils.SelectObjects(prompt, ref returnValue, true);
            if (returnValue != SelectObjectsRetVal.RTNORM)
                return string.Empty;

            string xml = XDataUtils.GetXrecord(handles[0], CustomerSpecificData.XRecordApplicationName, CustomerSpecificData.XRecordVariableName);
            try
            {
                return string.IsNullOrEmpty(xml) ? string.Empty : XmlSerializeUtils.DeserializeObject<Pump>(xml).GetSelectedVariantProductCodeAll();
            }
            catch (InvalidOperationException)
            {
                // The part holds another product.
                return string.Empty;
            }
        }
    }
}
