using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Spaces;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using BelviLix.Plugins.CAD.ACAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Services;

namespace BelviLix.Plugins.CAD.Ventilation
{
    /// <summary>
    /// The AutoCAD ventilation service: inserts, reads, updates and replaces ventilation products in the drawing
    /// over the add-on (MagiComUtils). A placed product is an add-on part that keeps the product's XML in an
    /// xrecord, from which it is read back.
    /// </summary>
    public class VentilationCADService : VentilationService
    {
        const string DuctDefine = "EWAPART_DUCT";

        static MagiComUtils magiCom => MagiComUtils.GetMagiComUtilsInstance();

        /// <summary>The duct fan that SelectDuctFanForUpdate picked, which the next duct fan inserted replaces.</summary>
        string fanToUpdate;

        /// <summary>
        /// Inserts an air device package into the drawing: each device is added to the project and
        /// drawn at the package height in its system (outdoor devices in the outdoor system, the others
        /// in the exhaust system), one after the other along X; the devices form one product package,
        /// which the user then places.
        /// </summary>
        public override string InsertAirDevicePackage(AirDevicePackage package)
        {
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
        public static string GetHandleOfInsertedProduct(ObjectId lastAdded, AirDevice airDevice, string userCode)
        {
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
            string productCode = magiCom.GetPartAttribute<string>(handle, "/part/productcode");
            return airDevice.Variants.Find(variant => variant.GetProductCodeAll() == productCode) ?? airDevice.GetSelectedVariant();
        }

        /// <summary>
        /// A product placed from the add-on's own database (no product XML on the part), read from the part: its product key,
        /// product code and manufacturer, as a device with that one variant; null when the part has no product code.
        /// </summary>
        public AirDevice HandleMcDatabaseProduct(string handle, bool selectAllVariants)
        {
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

        /// <summary>
        /// Lets the user pick a product in the drawing and reads it, with the variant placed there selected. A
        /// cancelled pick reports cancelled; a pick of nothing sets dontShowMessageBox, so that the caller ends
        /// instead of offering another pick; a part that holds no product gives null.
        /// </summary>
        public override AirDevice GetAirDevice(out bool cancelled, out bool dontShowMessageBox, string prompt)
        {
            var retVal = SelectObjectsRetVal.Init;
            AcadHandlesList handles = ACADUtils.SelectObjects(prompt, ref retVal, true);
            cancelled = retVal == SelectObjectsRetVal.Cancelled;
            dontShowMessageBox = retVal == SelectObjectsRetVal.Error;
            return retVal == SelectObjectsRetVal.OK ? ReadProduct(handles[0]) : null;
        }

        /// <summary>
        /// Places the device's selected variant at its installation height and lets the user move it to its
        /// place. With InsertWithInfo the user first confirms or changes its air flow and user code. Null when
        /// nothing was inserted, as the insert commands read it.
        /// </summary>
        public override string InsertAirDevice(AirDevice device, InsertMode insertMode, InsertProductsViewConfig viewConfig, List<BelviLixProjectSystem> pipingSystems = null)
        {
            AirDeviceInstance instance = NewInstance(device);
            if (insertMode == InsertMode.InsertWithInfo && !AskInsertInfo(instance))
                return null;
            string handle = PlaceAndMove(device, instance);
            return handle == string.Empty ? null : handle;
        }

        public override string InsertAirDevice(ClimateBeam climateBeam, bool showInsertView)
        {
            return InsertAirDevice(climateBeam, showInsertView ? InsertMode.InsertWithInfo : InsertMode.Insert, null);
        }

        /// <summary>Inserts the products one after the other; true when every one was placed.</summary>
        public override bool InsertMultipleProducts(ProductsList products, InsertProductsViewConfig viewConfig)
        {
            return products.AirDevices.All(device => InsertAirDevice(device, InsertMode.Insert, viewConfig) != null);
        }

        public override string InsertSilencer(Silencer silencer)
        {
            return InsertDuctAccessory(silencer, null, false);
        }

        /// <summary>
        /// Places a duct accessory as InsertAirDevice does. A bend silencer takes the place of the duct elbow it
        /// was chosen for, and a duct fan that of the fan SelectDuctFanForUpdate picked (ReplaceDevice).
        /// </summary>
        public override string InsertDuctAccessory(AirDevice accessory, InsertProductsViewConfig viewConfig, bool isDuctFan)
        {
            AirDeviceInstance instance = NewInstance(accessory);
            string replaced = null;
            if (accessory is Silencer silencer && silencer.IsBend)
            {
                replaced = silencer.ElbowDuctUniqueId;
            }
            else if (isDuctFan && accessory is Fan)
            {
                replaced = fanToUpdate;
                fanToUpdate = null;
            }

            if (!AcadHandlesList.IsRealAcadHandle(replaced))
                return PlaceAndMove(accessory, instance);

            instance.Position = magiCom.GetPartAttribute<Point3D>(replaced, "/part/position/wcs");
            instance.Direction = magiCom.GetPartAttribute<Point3D>(replaced, "/part/direction/wcs");
            instance.Normal = magiCom.GetPartAttribute<Point3D>(replaced, "/part/normal/wcs");
            return ReplaceDevice(new AirDeviceInstance { Id = replaced }, instance, accessory);
        }

        /// <summary>The data of the duct the user picks for the product to go in; null when the user cancels.</summary>
        public override DuctData ReadDuctData(string prompt)
        {
            string duct = SelectDuct(prompt + ":", true);
            return duct == null ? null : DuctDataOf(duct, new DuctData());
        }

        /// <summary>The data of the duct the user picks for a new duct fan, a bend only when allowed; null when the user cancels.</summary>
        public override FanDuctData ReadFanDuctData(string prompt, bool bendIsAllowed)
        {
            fanToUpdate = null;
            string duct = SelectDuct(prompt, bendIsAllowed);
            return duct == null ? null : DuctDataOf(duct, new FanDuctData());
        }

        /// <summary>
        /// Lets the user pick a placed duct fan and gives its variant, with the data of the duct it sits in; the
        /// fan is kept for InsertDuctAccessory to replace. Null when the user cancels or picks no fan.
        /// </summary>
        public override AirDeviceVariant SelectDuctFanForUpdate(ref FanDuctData originalDuctData)
        {
            var retVal = SelectObjectsRetVal.Init;
            AcadHandlesList handles = ACADUtils.SelectObjects("Select the duct fan", ref retVal, true);
            if (retVal != SelectObjectsRetVal.OK || !(ReadProduct(handles[0]) is Fan fan))
                return null;

            fanToUpdate = handles[0];
            string duct = magiCom.GetAllConnectedParts(fanToUpdate).FirstOrDefault(part => magiCom.IsPartOfType(part, DuctDefine));
            originalDuctData = DuctDataOf(duct ?? fanToUpdate, new FanDuctData());
            return fan.GetSelectedVariant();
        }

        /// <summary>The products the user picks (package sub-parts left out), with an instance of each; null when the user cancels.</summary>
        public override ProductSet SelectProductsToUpdate()
        {
            var retVal = SelectObjectsRetVal.Init;
            AcadHandlesList handles = ACADUtils.SelectObjects("Select the products to update", ref retVal, false);
            if (retVal != SelectObjectsRetVal.OK)
                return null;

            var productSet = new ProductSet();
            ReadProducts(FilterOutSubPartHandles(handles), productSet.AirDevices, productSet.ProductInstances);
            return productSet;
        }

        /// <summary>
        /// Registers the product in the BelviLix project, creates the drawing part, then stores the
        /// product XML, optional extra properties, pressure drop and symbol on the new handle. The
        /// result is the new part's handle, empty when none was placed.
        /// </summary>
        public string PlaceAirDevice(AirDevice airDevice, ProductInstance productInstance)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            QPDManager.CreateTempDatabase(ref airDevice);
            
            // -1070 is the return code for a full product list; the temporary QPD database is
            // not deleted on this path.
            if (magiCom.AddDeviceToBelviLixProject(airDevice.QpdTempFileName, airDevice.Class, productInstance.UserCode, productInstance.FamilyId, productInstance.VariantId) == -1070)
            {
                MessageBox.Show("Failed to add the product. BelviLix project product list is full.", CustomerSpecificData.ApplicationName);
                return string.Empty;
            }

            string xRecord = string.Empty;
            string handle = string.Empty;
            if (airDevice is ClimateBeam)
            {
                var cbInst = (ClimateBeamInstance)productInstance;
                handle = magiCom.CreateClimateBeam(airDevice.Class, 
          productInstance.UserCode, productInstance.FamilyId, productInstance.VariantId, 
          productInstance.SystemId, productInstance.Position, 
          new Vector3D(productInstance.Direction.X, productInstance.Direction.Y, productInstance.Direction.Z), 
          new Vector3D(productInstance.Normal.X, productInstance.Normal.Y, productInstance.Normal.Z), 
          cbInst.AirFlow, 
          cbInst.CoolingSystem != null ? cbInst.CoolingSystem.ID : "-1", 
          cbInst.CoolingPower, 
          cbInst.HeatingSystem != null ? cbInst.HeatingSystem?.ID : "-1", 
          cbInst.HeatingPower);
                xRecord = XmlSerializeUtils.SerializeObject((ClimateBeam)airDevice);
            }
            else if (airDevice is FanCoil)
            {
                // A fan coil takes its water systems and powers from its variant; the instance's air flow is its supply air.
                var fcVariant = airDevice.GetVariantById(productInstance.VariantId) as FanCoilVariant;
                handle = magiCom.CreateFanCoil(airDevice.Class, productInstance.UserCode, productInstance.FamilyId, productInstance.VariantId,
                    productInstance.SystemId, productInstance.Position,
                    new Vector3D(productInstance.Direction.X, productInstance.Direction.Y, productInstance.Direction.Z),
                    new Vector3D(productInstance.Normal.X, productInstance.Normal.Y, productInstance.Normal.Z),
                    fcVariant?.CoolingSupplySystem?.ID, fcVariant?.CoolingPower ?? -1, fcVariant?.HeatingSupplySystem?.ID, fcVariant?.HeatingPower ?? -1,
                    ((AirDeviceInstance)productInstance).AirFlow, productInstance.SystemId);
                xRecord = XmlSerializeUtils.SerializeObject(airDevice);
            }
            else if (airDevice is FlowDamper || airDevice is FireDamper)
            {
                // Dampers are placed through an editor command that returns no handle, so the
                // last object ID is recorded first and the handle of the inserted part is
                // found afterwards from that ID.
                var lastAdded = ACADUtils.GetLastObjectId();
                var airDevInstance = (AirDeviceInstance)productInstance;
                if (airDevice is FlowDamper)
                {
                    xRecord = XmlSerializeUtils.SerializeObject((FlowDamper)airDevice);
                    ed.Command("FLOWDAMPERX", airDevice.ID, airDevInstance.UserCode);
                }
                else
                {
                    xRecord = XmlSerializeUtils.SerializeObject((FireDamper)airDevice);
                    ed.Command("FIREDAMPERX", airDevice.ID, airDevInstance.UserCode);
                }

                handle = GetHandleOfInsertedProduct(lastAdded, airDevice, airDevInstance.UserCode);
            }
            else
            {
                var airDevInstance = (AirDeviceInstance)productInstance;
                handle = magiCom.CreateAirTerminalDevice(airDevice.Class, productInstance.UserCode,
          airDevInstance.FamilyId, airDevInstance.VariantId,
          MagiDefines.GetTypeDefineByQPDClassName(airDevice.Class), productInstance.SystemId, productInstance.Position, 
          new Vector3D(airDevInstance.Direction.X, airDevInstance.Direction.Y, airDevInstance.Direction.Z), 
          new Vector3D(airDevInstance.Normal.X, airDevInstance.Normal.Y, airDevInstance.Normal.Z), 
          ((AirDeviceInstance)productInstance).AirFlow, 0, 0);
                xRecord = XmlSerializeUtils.SerializeObject(airDevice);
            }

            if (!string.IsNullOrEmpty(handle))
            {
                CustomerData csdata = CustomerSpecificData;
                XDataUtils.SetXrecord(handle, csdata.XRecordApplicationName, csdata.XRecordVariableName, xRecord);

                // The pressure drop is stored only when additional properties exist, and the
                // cast to AirDeviceInstance assumes a non-null instance of that type.
                if (productInstance.AdditionalProperties != null && productInstance.AdditionalProperties.Count > 0)
                {
                    string additionProps = XmlSerializeUtils.SerializeObject(productInstance.AdditionalProperties);
                    string variableName = CustomerData.CustomerSpecificData.XRecordVariableName + "_additionalProps";
                    XDataUtils.SetXrecord(handle, csdata.XRecordApplicationName, variableName, additionProps);

                    // Also add pressure drop
                    string variableNamePDrop = CustomerData.CustomerSpecificData.XRecordVariableName + "_pdrop";
                    XDataUtils.SetXrecord(handle, csdata.XRecordApplicationName, variableNamePDrop, ((AirDeviceInstance)productInstance).PressureDrop.ToString());
                }

                if (!string.IsNullOrEmpty(airDevice.SymbolId))
                {
                    Set2DSymbolForProduct(airDevice, handle);
                }

                var airDevInst = productInstance as AirDeviceInstance;
                // Locking writes the chosen pressure drop as the part's set value so that it
                // is used instead of a calculated one.
                if (airDevInst != null && airDevInst.LockDp)
                {
                    magiCom.SetPartAttribute(handle, "/internal/part/locked/dp", 1d);
                    magiCom.SetPartAttribute(handle, "/part/dp_set/pa", airDevInst.PressureDrop);
                }
            }

            QPDManager.DeleteTempDatabase(airDevice.QpdTempFileName);
            return handle;
        }

        /// <summary>
        /// Keeps the original drawing handle and rewrites the part's attributes and xrecords in
        /// place. A pressure drop that is not locked is reset to 0.
        /// </summary>
        public override string UpdateDevice(AirDeviceInstance origInst, AirDeviceInstance newInst, AirDevice newDevice)
        {
            string xRecord = string.Empty;
            newInst.Id = origInst.Id;

            var clInst = newInst as ClimateBeamInstance;
            if (clInst != null)
            {
                xRecord = XmlSerializeUtils.SerializeObject((ClimateBeam)newDevice);

                var relatedPipePackages = magiCom.GetPackagePartList(newInst.Id);
                // Cooling-beam flows and powers live on the related pipe packages. The
                // heating/cooling choice follows the Temp1/Temp2 rule used in
                // CreateProductInstance; other systems receive the air flow.
                foreach (var id in relatedPipePackages)
                {
                    var systemId = magiCom.GetPartAttribute<string>(id, "/part/system/id");
                    var systems = CADSystemsService.GetVentilationSystems();
                    systems.AddRange(CADSystemsService.GetPipingHeatingAndCoolingSystems());
                    var matchingSystem = systems.Find(sys => sys.ID.Equals(systemId));
                    // Find returns null when the package's system ID is not in either system list,
                    // and this dereference then throws.
                    if (matchingSystem.SystemTypeID == MagiDefines.EWA_SystemType.SS_COOLINGBEAM_DC)
                    {
                        if (matchingSystem?.Temp1 > matchingSystem?.Temp2)
                            magiCom.SetPartAttribute(id, "/part/p_heating/w", clInst.HeatingPower);
                        else if (matchingSystem?.Temp1 < matchingSystem?.Temp2)
                            magiCom.SetPartAttribute(id, "/part/p_heating/w", clInst.CoolingPower);
                    }
                    else
                        magiCom.SetPartAttribute(id, "/part/qv_set/ls", newInst.AirFlow);
                }
            }
            else
            {
                magiCom.SetPartAttribute(newInst.Id, "/part/qv_set/ls", newInst.AirFlow);
                xRecord = XmlSerializeUtils.SerializeObject(newDevice);
            }

            CustomerData csdata = CustomerSpecificData;
            XDataUtils.SetXrecord(newInst.Id, csdata.XRecordApplicationName, csdata.XRecordVariableName, xRecord);

            if (newInst.AdditionalProperties != null && newInst.AdditionalProperties.Count > 0)
            {
                string additionProps = XmlSerializeUtils.SerializeObject(newInst.AdditionalProperties);
                string variableName = CustomerData.CustomerSpecificData.XRecordVariableName + "_additionalProps";
                XDataUtils.SetXrecord(newInst.Id, csdata.XRecordApplicationName, variableName, additionProps);
            }
            if (newInst.LockDp)
            {
                magiCom.SetPartAttribute(newInst.Id, "/internal/part/locked/dp", 1d);
                magiCom.SetPartAttribute(newInst.Id, "/part/dp_set/pa", newInst.PressureDrop);
            }
            else
            {
                magiCom.SetPartAttribute(newInst.Id, "/internal/part/locked/dp", 0d);
                magiCom.SetPartAttribute(newInst.Id, "/part/dp_set/pa", 0d);
            }

            return newInst.Id;
        }

        /// <summary>
        /// The symbol data is copied before the delete because it is read from the original
        /// object's xrecord. If the delete fails, nothing is placed.
        /// </summary>
        public override string ReplaceDevice(AirDeviceInstance origInstance, AirDeviceInstance newInstance, AirDevice newDevice)
        {
            CopySymbolData(origInstance, newDevice);
            if (DeleteDevice(origInstance))
            {
                return PlaceAirDevice(newDevice, newInstance);
            }
            return string.Empty;
        }

        public bool DeleteDevice(ProductInstance productInstance)
        {
            // A cooling beam's pipe packages are deleted first; if one fails, the beam itself is
            // kept and false is returned.
            if (productInstance is ClimateBeamInstance)
            {
                var relatedPipePackages = magiCom.GetPackagePartList(productInstance.Id);
                foreach (var pipePackagehandle in relatedPipePackages)
                {
                    if (!ACADUtils.DeleteObject(pipePackagehandle))
                        return false;
                }
            }

            return ACADUtils.DeleteObject(productInstance.Id);
        }

        private void CopySymbolData(ProductInstance origInst, AirDevice targetDevice)
        {
            string productXrecData = XDataUtils.GetXrecord(origInst.Id, CustomerSpecificData.XRecordApplicationName, CustomerSpecificData.XRecordVariableName);
            if (!string.IsNullOrEmpty(productXrecData))
            {
                AirDevice device = XmlSerializeUtils.DeserializeToProduct(productXrecData);
                if (device != null)
                {
                    targetDevice.SymbolId = device.SymbolId;
                    targetDevice.SymbolModelData = device.SymbolModelData;
                    targetDevice.SymbolSize = device.SymbolSize;
                    targetDevice.SymbolSeriesId = device.SymbolSeriesId;
                }
            }
        }

        /// <summary>
        /// Adds, for each part handle, its product to devices and an instance of it to instances: a product stored
        /// on the part as XML, or one of the add-on's database when the plug-in supports those. Each AirDevice is
        /// added to devices only once, keyed by ID.
        /// </summary>
        public void ReadProducts(List<string> productHandles, List<AirDevice> devices, List<ProductInstance> instances)
        {
            var csdata = CustomerSpecificData;
            foreach (var handle in productHandles)
            {
                string xRecord = XDataUtils.GetXrecord(handle, csdata.XRecordApplicationName, csdata.XRecordVariableName);
                if (!string.IsNullOrEmpty(xRecord))
                {
                    var airDevice = XmlSerializeUtils.DeserializeToProduct(xRecord);
                    // The first deserialized device with a given ID becomes the shared
                    // project entry; later handles with the same ID only add their variant
                    // to that entry.
                    var existingAirDevice = devices.Find(a => a.ID == airDevice.ID);
                    // Add product to project if not previously added
                    if (existingAirDevice == null)
                    {
                        existingAirDevice = airDevice;
                        devices.Add(airDevice);
                    }
                    var variant = GetActiveVariant(ref airDevice, handle);
                    var productInst = CreateProductInstance(handle, airDevice, variant);
                    if (productInst != null)
                    {
                        instances.Add(productInst);
                    }
                    // VariantExistsInList may rewrite productInst.VariantId by matching
                    // product codes, so the variant searched for next can differ from the
                    // one the instance was created with.
                    if (!VariantExistsInList(existingAirDevice, productInst, handle, true))
                    {
                        existingAirDevice.Variants.Add(airDevice.Variants.FirstOrDefault(v => v.ID == productInst.VariantId));
                    }
                }
                else
                {
                    if (csdata.SupportMcDatabaseProducts)
                    {
                        HandleMcDatabaseProduct(handle, devices, instances);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the device already has the instance's variant ID. With
        /// compareProductCodes it falls back to matching the part's product code against each
        /// variant's codes, and on a match it updates instance.VariantId as a side effect.
        /// </summary>
        private bool VariantExistsInList(AirDevice device, AirDeviceInstance instance, string handle, bool compareProductCodes = false)
        {
            var correspondingVariant = device.Variants.Find(v => v?.ID == instance.VariantId);
            if (correspondingVariant == null)
            {
                if (!compareProductCodes)
                {
                    return false;
                }
            }
            else
            {
                return true;
            }

            var productCode = magiCom.GetPartAttribute<string>(handle, "/part/productcode");
            foreach (var variant in device.Variants)
            {
                if (variant.ProductCodes.Find(code => code.Value == productCode) != null)
                {
                    instance.VariantId = variant.ID;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds an instance for a part with no stored product XML, using the device that
        /// HandleMcDatabaseProduct returns. Only its first variant is used, so
        /// that device must have at least one variant.
        /// </summary>
        private void HandleMcDatabaseProduct(string handle, List<AirDevice> devices, List<ProductInstance> instances)
        {
            var resultantAirDevice = HandleMcDatabaseProduct(handle, false);
            if (resultantAirDevice != null)
            {
                ProductInstance productInst = null;
                var existingAirDevice = devices.Find(airDevice => airDevice.ID == resultantAirDevice.ID);

                // Add product to project if not previously added
                if (existingAirDevice == null)
                {
                    devices.Add(resultantAirDevice);
                    productInst = CreateProductInstance(handle, resultantAirDevice, resultantAirDevice.Variants[0]);
                }
                else
                {
                    var newVariant = resultantAirDevice.Variants[0];
                    if (!existingAirDevice.Variants.Exists(variant => variant.ID == newVariant.ID))
                    {
                        existingAirDevice.Variants.Add(newVariant);
                    }
                    // The instance references the newly resolved device object rather than the
                    // existing project entry; only the variant list of the existing entry is
                    // extended.
                    productInst = CreateProductInstance(handle, resultantAirDevice, newVariant);
                }
                if (productInst != null)
                {
                    instances.Add(productInst);
                }
            }
        }

        /// <summary>
        /// Returns null for a device class not listed below, and callers skip null. Both spellings
        /// of each class name are accepted.
        /// </summary>
        public AirDeviceInstance CreateProductInstance(string handle, AirDevice airDevice, AirDeviceVariant variant)
        {
            AirDeviceInstance prodInst = null;

            switch (airDevice.Class)
            {
                case "dSupplyType":
                case "dExtractType":
                case "dExhaustType":
                case "dOutdoorType":
                case "dFlowDamperType":
                case "dFlowdamperType":
                case "dFireDamperType":
                case "dFiredamperType":
                case "dSilencerType":
                    prodInst = new AirDeviceInstance() { Id = handle, FamilyId = airDevice.ID, Operation = ProductInstance.OperationType.Insert, Deleted = false, VariantId = variant.ID };
                    break;
                case "CoolingBeamType":
                case "CoolingbeamType":
                    var clInst = new ClimateBeamInstance() { Id = handle, FamilyId = airDevice.ID, Operation = ProductInstance.OperationType.Insert, Deleted = false, VariantId = variant.ID };
                    try
                    {
                        clInst.CoolingPower = magiCom.GetPartAttribute<double>(handle, "/internal/part/cooling/p/w");
                        clInst.HeatingPower = magiCom.GetPartAttribute<double>(handle, "/internal/part/heating/p/w");
                    }
                    catch (Exception) { }

                    var relatedPipePackages = magiCom.GetPackagePartList(clInst.Id);
                    foreach (var id in relatedPipePackages)
                    {
                        var pipingAndCoolingSystems = CADSystemsService.GetPipingHeatingAndCoolingSystems();
                        var systemId = magiCom.GetPartAttribute<string>(id, "/part/system/id");
                        var matchingSystem = pipingAndCoolingSystems.Find(sys => sys.ID == systemId);
                        if (matchingSystem != null && matchingSystem.SystemTypeID == MagiDefines.EWA_SystemType.SS_COOLINGBEAM_DC)
                        {
                            // For a DC cooling-beam system, a supply temperature (Temp1) above the
                            // return temperature (Temp2) marks a heating circuit, and below it
                            // marks a cooling circuit. Equal temperatures assign neither.
                            if (matchingSystem?.Temp1 > matchingSystem?.Temp2)
                                clInst.HeatingSystem = matchingSystem;
                            else if (matchingSystem?.Temp1 < matchingSystem?.Temp2)
                                clInst.CoolingSystem = matchingSystem;
                        }
                    }
                    prodInst = clInst;
                    break;
            }

            if (prodInst != null)
            {
                prodInst.Position = magiCom.GetPartAttribute<Point3D>(handle, "/part/position/wcs");
                prodInst.Direction = magiCom.GetPartAttribute<Point3D>(handle, "/part/direction/wcs");
                // Rounding to 4 decimals removes floating-point noise; for example, a direction X
                // of 0.70710678 becomes 0.7071.
                prodInst.Direction = new Point3D(Math.Round(prodInst.Direction.X, 4), Math.Round(prodInst.Direction.Y, 4), Math.Round(prodInst.Direction.Z, 4));
                prodInst.Normal = magiCom.GetPartAttribute<Point3D>(handle, "/part/normal/wcs");
                prodInst.Normal = new Point3D(Math.Round(prodInst.Normal.X, 4), Math.Round(prodInst.Normal.Y, 4), Math.Round(prodInst.Normal.Z, 4));
                prodInst.UserCode = magiCom.GetPartAttribute<string>(handle, "/part/usercode");
                try
                {
                    prodInst.AirFlow = magiCom.GetPartAttribute<double>(handle, "/part/qv_sizingflow/ls");
                    prodInst.PressureDrop = magiCom.GetPartAttribute<double>(handle, "/part/dptot_sizingflow/pa");
                }
                catch (Exception) { }

                if (prodInst.PressureDrop <= 0)
                {
                    var variableNamePDrop = CustomerSpecificData.XRecordVariableName + "_pdrop";
                    var pdropData = XDataUtils.GetXrecord(handle, CustomerSpecificData.XRecordApplicationName, variableNamePDrop);
                    if (!string.IsNullOrEmpty(pdropData))
                    {
                        prodInst.PressureDrop = Convert.ToDouble(pdropData);
                    }
                    else
                    {
                        prodInst.PressureDrop = variant.PressureDrop;
                    }
                }

                try
                {
                    var variableName = CustomerSpecificData.XRecordVariableName + "_additionalProps";
                    var additionalProps = XDataUtils.GetXrecord(handle, CustomerSpecificData.XRecordApplicationName, variableName);
                    if (!string.IsNullOrEmpty(additionalProps))
                    {
                        prodInst.AdditionalProperties = XmlSerializeUtils.DeserializeObject<List<BelviLix.Plugins.Common.KeyValueItem>>(additionalProps);
                    }

                    // It is possible that custom data does not have additional props for this product
                    if (prodInst.AdditionalProperties == null || prodInst.AdditionalProperties.Count == 0)
                    {
                        prodInst.AdditionalProperties = variant.AdditionalProperties;
                    }
                }
                catch (Exception) { }

                prodInst.SystemId = magiCom.GetPartAttribute<string>(handle, "/part/system/id");
                prodInst.UserCode = magiCom.GetPartAttribute<string>(handle, "/part/usercode");
            }
            return prodInst;
        }

        /// <summary>
        /// Removes every handle that is listed as a package member of another selected handle. The
        /// selection also returns the inner parts, and keeping them would create duplicate
        /// instances. The input list is modified and returned.
        /// </summary>
        public List<string> FilterOutSubPartHandles(List<string> productHandles)
        {
            List<string> subPartHandles = new List<string>();
            foreach (string handle in productHandles)
            {
                var recievedHandles = magiCom.GetPackagePartList(handle);
                foreach (string subPartHandle in recievedHandles)
                {
                    subPartHandles.Add(subPartHandle);
                }
            }
            subPartHandles.ForEach(handle => productHandles.Remove(handle));
            return productHandles;
        }

        /// <summary>The product on the part, with the variant placed there selected; null when the part holds none.</summary>
        private AirDevice ReadProduct(string handle)
        {
            string xRecord = XDataUtils.GetXrecord(handle, CustomerSpecificData.XRecordApplicationName, CustomerSpecificData.XRecordVariableName);
            if (string.IsNullOrEmpty(xRecord))
                return CustomerSpecificData.SupportMcDatabaseProducts ? HandleMcDatabaseProduct(handle, false) : null;

            AirDevice device = XmlSerializeUtils.DeserializeToProduct(xRecord);
            if (device != null)
            {
                AirDeviceVariant placed = GetActiveVariant(ref device, handle);
                device.Variants.ForEach(variant => variant.Selected = variant == placed ? "1" : "0");
            }
            return device;
        }

        /// <summary>
        /// An instance of the device's selected variant to insert, with its user code, system, air flow, pressure
        /// drop and instance parameters, at the variant's installation height and facing X; a climate beam's
        /// also with its powers and water systems.
        /// </summary>
        private static AirDeviceInstance NewInstance(AirDevice device)
        {
            AirDeviceVariant variant = device.GetSelectedVariant() ?? device.Variants.First();
            var beam = variant as ClimateBeamVariant;
            AirDeviceInstance instance = device is ClimateBeam
                ? new ClimateBeamInstance { CoolingPower = beam?.CoolingPower ?? 0, HeatingPower = beam?.HeatingPower ?? 0, CoolingSystem = beam?.CoolingSystem, HeatingSystem = beam?.HeatingSystem }
                : new AirDeviceInstance();
            instance.Operation = ProductInstance.OperationType.Insert;
            instance.FamilyId = device.ID;
            instance.VariantId = variant.ID;
            instance.UserCode = variant.UserCode;
            instance.SystemId = variant.SystemId;
            instance.AirFlow = variant.AirFlow;
            instance.PressureDrop = variant.PressureDrop;
            instance.AdditionalProperties = variant.AdditionalInstanceProperties;
            instance.Position = new Point3D(0, 0, variant.Offset);
            instance.Direction = new Point3D(1, 0, 0);
            instance.Normal = new Point3D(0, 0, 1);
            return instance;
        }

        /// <summary>
        /// Asks the air flow (l/s) and the user code of the product to insert, the values the insert view asks
        /// on AutoCAD; an empty answer keeps the value. False when the user cancels.
        /// </summary>
        private static bool AskInsertInfo(AirDeviceInstance instance)
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptResult airFlow = editor.GetString("\nAir flow (l/s) <" + instance.AirFlow.ToString(CultureInfo.InvariantCulture) + ">");
            if (airFlow.Status != PromptStatus.OK)
                return false;
            if (double.TryParse(airFlow.StringResult, NumberStyles.Float, CultureInfo.InvariantCulture, out double flow) && flow > 0)
                instance.AirFlow = flow;

            PromptResult userCode = editor.GetString("\nUser code <" + instance.UserCode + ">");
            if (userCode.Status != PromptStatus.OK)
                return false;
            if (userCode.StringResult.Length > 0)
                instance.UserCode = userCode.StringResult;
            return true;
        }

        /// <summary>
        /// Places the product (PlaceAirDevice) and lets the user move it, with its package parts, to the point
        /// they pick, keeping its height; dampers are placed by the add-on's command already. Empty when nothing
        /// was placed, or when the user cancelled the move, which erases the parts.
        /// </summary>
        private string PlaceAndMove(AirDevice device, AirDeviceInstance instance)
        {
            string handle = PlaceAirDevice(device, instance);
            if (!AcadHandlesList.IsRealAcadHandle(handle) || device is FlowDamper || device is FireDamper)
                return handle;

            AcadHandlesList parts = magiCom.GetPackagePartList(handle);
            parts.Add(handle);
            try
            {
                JigglerUtils.Jigg(parts, instance.Position, instance.Position.Z);
                return handle;
            }
            catch (OperationCanceledException)
            {
                magiCom.ErasePart(parts);
                return string.Empty;
            }
        }

        /// <summary>Asks until the user picks a duct, a straight one when bends are not allowed, and gives its handle; null when the user cancels.</summary>
        private static string SelectDuct(string prompt, bool bendIsAllowed)
        {
            while (true)
            {
                var retVal = SelectObjectsRetVal.Init;
                AcadHandlesList handles = ACADUtils.SelectObjects(prompt + " Select the duct", ref retVal, true);
                if (retVal == SelectObjectsRetVal.Cancelled)
                    return null;
                if (retVal == SelectObjectsRetVal.OK && magiCom.IsPartOfType(handles[0], DuctDefine) && (bendIsAllowed || !IsBend(handles[0])))
                    return handles[0];
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(bendIsAllowed ? "\nThe object is not a duct.\n" : "\nThe object is not a straight duct.\n");
            }
        }

        /// <summary>A duct bend (elbow): a duct with a bend coefficient, as CreateDuct writes one.</summary>
        private static bool IsBend(string duct) => magiCom.GetPartAttribute<double>(duct, "/part/bend/ldcoefficient") != 0;

        /// <summary>
        /// Fills the duct data from the part: its system, shape and size, sizing air flow, and the part itself when
        /// it is an elbow; a fan's data also the total pressure there, which the fan is to give.
        /// </summary>
        private static T DuctDataOf<T>(string handle, T data) where T : DuctData
        {
            data.SystemId = magiCom.GetPartSystemId(handle);
            data.ShapeId = magiCom.GetPartAttribute<int>(handle, "/part/shape/id");
            data.Diameter = magiCom.GetPartAttribute<double>(handle, "/part/diameter");
            data.Width = magiCom.GetPartAttribute<double>(handle, "/part/width");
            data.Height = magiCom.GetPartAttribute<double>(handle, "/part/height");
            data.AirFlow = magiCom.GetPartAttribute<double>(handle, "/part/qv_sizingflow/ls");
            data.ElbowDuctUniqueId = IsBend(handle) ? handle : null;
            if (data is FanDuctData fanData)
                fanData.Pressuredrop_Pa = magiCom.GetPartAttribute<double>(handle, "/part/ptot_sizingflow/pa");
            return data;
        }
    }
}
