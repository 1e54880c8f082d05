using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins.Models;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Services;

namespace BelviLix.Plugins.CAD.Ventilation
{
    /// <summary>
    /// Inserts an air device package into the drawing: each device is added to the project and
    /// drawn at the package height in its system (outdoor devices in the outdoor system, the others
    /// in the exhaust system), one after the other along X; the devices form one product package,
    /// which the user then places.
    /// </summary>
    public class VentilationCADService : VentilationService
    {
        public override string InsertAirDevicePackage(AirDevicePackage package)
        {
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            var handles = new AcadHandlesList();
            double x = 0;
            foreach (var device in package.Devices)
            {
                var variant = device.Variants.FirstOrDefault();
                bool outdoor = handles.Count == 0 && package.OutdoorSystemID != null;
                magiCom.AddDeviceToBelviLixProject(device.QpdMemoryStream, device.Class, package.UserCode, device.ID, variant?.ID ?? device.ID);
                handles.Add(magiCom.CreateAirTerminalDevice(device.Class, package.UserCode, device.ID, variant?.ID ?? device.ID,
                    MagiDefines.GetTypeDefineByQPDClassName(device.Class), outdoor ? package.OutdoorSystemID : package.ExhaustSystemID,
                    new Point3D(x, 0, package.HeightLevel), new Vector3D(1, 0, 0), new Vector3D(0, 0, 1),
                    outdoor ? package.OutdoorAirflow : package.ExhaustAirflow));
                x += 1000;
            }
            if (handles.Count == 0)
                return string.Empty;
            var others = new AcadHandlesList();
            others.AddRange(handles.Skip(1));
            magiCom.CreateProductPackage(handles[0], others, "All", "Hide", "Main", string.Empty);
            JigglerUtils.Jigg(handles, new Point3D(0, 0, package.HeightLevel), package.HeightLevel);
            return handles[0];
        }

        /// <summary>
        /// The handle of the part that an editor command inserted after lastAdded: the first newer object whose
        /// user code is the given one; empty when there is none.
        /// </summary>
        public string GetHandleOfInsertedProduct(ObjectId lastAdded, AirDevice airDevice, string userCode)
        {
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                foreach (ObjectId id in space)
                {
                    if (!lastAdded.IsNull && id.Handle.Value <= lastAdded.Handle.Value)
                        continue;
                    string handle = id.Handle.ToString();
                    if (magiCom.GetPartAttribute<string>(handle, "/part/usercode") == userCode)
                        return handle;
                }
            }
            return string.Empty;
        }

        /// <summary>Registers the product again with its 2D symbol model, so that the part is drawn with the symbol.</summary>
        public void Set2DSymbolForProduct(AirDevice airDevice, string handle)
        {
            if (airDevice.SymbolModelData == null || airDevice.SymbolModelData.Length == 0)
                return;
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            string userCode = magiCom.GetPartAttribute<string>(handle, "/part/usercode");
            string variantId = airDevice.GetSelectedVariant()?.ID ?? airDevice.ID;
            using (var symbol = new MemoryStream(airDevice.SymbolModelData))
            {
                magiCom.AddDeviceToBelviLixProject(airDevice.QpdTempFileName, airDevice.Class, userCode, airDevice.ID, variantId, symbol, airDevice.SymbolSize, "Fixed");
            }
        }

        /// <summary>The variant of the device whose product code the part carries; the selected variant when none matches.</summary>
        public AirDeviceVariant GetActiveVariant(ref AirDevice airDevice, string handle)
        {
            string productCode = MagiComUtils.GetMagiComUtilsInstance().GetPartAttribute<string>(handle, "/part/productcode");
            return airDevice.Variants.Find(variant => variant.GetProductCodeAll() == productCode) ?? airDevice.GetSelectedVariant();
        }

        /// <summary>
        /// A product placed from the add-on's own database (no product XML on the part), read from the part: its product key,
        /// product code and manufacturer, as a device with that one variant; null when the part has no product code.
        /// </summary>
        public AirDevice HandleMcDatabaseProduct(string handle, bool selectAllVariants)
        {
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            string productCode = magiCom.GetPartAttribute<string>(handle, "/part/productcode");
            if (string.IsNullOrEmpty(productCode))
                return null;
            string productKey = magiCom.GetPartAttribute<string>(handle, "/Part/ProductKey");
            var codes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = productCode } };
            return new AirDevice
            {
                ID = productKey,
                DatabaseExistent = true,
                Manufacturer = magiCom.GetPartAttribute<string>(handle, "/part/product/manufacturer"),
                ProductCodes = codes,
                AddAllVariants = selectAllVariants,
                Variants = new List<AirDeviceVariant> { new AirDeviceVariant { ID = productKey, ProductCodes = codes, Selected = "1" } }
            };
        }
    }
}
