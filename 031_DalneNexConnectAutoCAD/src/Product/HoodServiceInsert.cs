using System.Windows.Media.Media3D;
using BelviLix.Plugins;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common.Models;
using Newtonsoft.Json;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
using XDataUtils = DalneNex.Connect.AutoCAD.Utils.XDataUtils;

namespace DalneNex.Connect.AutoCAD.Product
{
    public partial class HoodService
    {
        /// <summary>
        /// Inserts the hood as a package: one part for each of its devices (extract devices in the
        /// extract system, supply devices in the supply system), with the hood text. A hood that
        /// replaces none is placed at its top level where the user points, as the other products
        /// are; an imported one goes into this drawing's ventilation systems. Each part keeps the
        /// manufacturer and the hood JSON in its Xrecords.
        /// </summary>
        public void InsertHood(ApplicationSettings settings, ref KitchenHood hood, bool isImport, bool isReplace)
        {
            if (!isReplace)
            {
                hood.Position = ACADUtils.TransformByUCSNoInverse(new Point3D(0, 0, hood.TopLevelOfTheHood));
                hood.Direction = ACADUtils.TransformByUCS(new Vector3D(1, 0, 0));
                hood.Normal = new Vector3D(0, 0, 1);
            }
            if (isImport)
            {
                // The file keeps the systems of the drawing the hood was exported from: this drawing's
                // system of the same id and kind is taken, else its first one of that kind.
                var systems = MCUtils.GetVentilationSystems();
                BelviLixProjectSystem InDrawing(BelviLixProjectSystem system, MagiDefines.EWA_SystemType type) =>
                    systems.Find(s => s.ID == system?.ID && s.SystemType == type) ?? systems.Find(s => s.SystemType == type);
                hood.SelectedExtractSystem = InDrawing(hood.SelectedExtractSystem, MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT);
                hood.SelectedSupplySystem = InDrawing(hood.SelectedSupplySystem, MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY);
            }

            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            var handles = new AcadHandlesList();
            foreach (var device in hood.Devices)
            {
                var system = device.DeviceType == HoodDeviceType.HoodSupply ? hood.SelectedSupplySystem : hood.SelectedExtractSystem;
                var handle = magiCom.CreateCustomObject(system?.ID ?? string.Empty, GetHoodDevicePos(hood, null, device.YPos), hood.Direction, hood.Normal,
                    device.DeviceType == HoodDeviceType.HoodSupply ? "EWAPART_SUPPLYAIRDEVICE" : "EWAPART_EXTRACTAIRDEVICE", hood.UserCode, string.Empty);
                magiCom.SetPartAttribute(handle, "/Part/Qv_set/ls", device.Airflow);
                handles.Add(handle);
            }
            if (handles.Count == 0)
                return;

            hood.ObjectHandle = handles[0];
            var others = new AcadHandlesList();
            for (int i = 1; i < handles.Count; i++)
                others.Add(handles[i]);
            magiCom.CreateProductPackage(hood.ObjectHandle, others, "All", "Hide", "Main", string.Empty);

            var hoodJson = JsonConvert.SerializeObject(hood);
            foreach (var handle in handles)
            {
                XDataUtils.SetXrecord(handle, settings.AppName, settings.XRecordKeyManufacturerName, settings.ManufacturerName);
                XDataUtils.SetXrecord(handle, settings.AppName, settings.XRecordKey, hoodJson);
            }
            if (!isReplace)
            {
                // The parts are dragged from the hood's position; the hood, and so its text, moves as its first part did.
                var placed = magiCom.GetPartAttribute<Point3D>(hood.ObjectHandle, "/part/position/wcs");
                if (!JiggObjects(handles, hood.TopLevelOfTheHood))
                    return;
                hood.Position += magiCom.GetPartAttribute<Point3D>(hood.ObjectHandle, "/part/position/wcs") - placed;
            }
            AddHoodTextToDrawing(hood);
        }
    }
}
