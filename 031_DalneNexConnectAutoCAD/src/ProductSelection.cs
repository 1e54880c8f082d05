/*
 * Connects the shared product-selection workflow to AutoCAD for one ribbon feature. Initialize
 * picks the ribbon button whose class name matches the feature; most members then use that
 * button's connection settings, so Initialize must run first. Selection methods let the user pick
 * drawing objects, find each object's main part and check its manufacturer xrecord. They then
 * build product objects from the JSON stored in another xrecord, adding position, direction and
 * normal read from MagiCOM. Insertion and kitchen-hood and ventilation-ceiling changes are handed
 * to ProductCreator, HoodService and VentilationCeilingService. Other methods keep the connection
 * settings in step with BelviLix: language, market area, operation data and dataset info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using static BelviLix.Plugins.MagiDefines;
using BelviLix.Plugins.Models;
using BelviLix.Plugins;
using RenriRix.Handlers;
using DalneNex.Connect.AutoCAD.Utils;
using RenriRix.Data;
using RenriRix.Data.Cloud;
using RenriRix.Interfaces;
using Newtonsoft.Json;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Models;
using DalneNex.Connect.Common.Views;
using System.Windows.Media.Media3D;
using DalneNex.Connect.AutoCAD.Product;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Microsoft.Win32;
using RibbonItem = Autodesk.Windows.RibbonItem;
using RibbonTab = Autodesk.Windows.RibbonTab;
using RibbonPanelSource = Autodesk.Windows.RibbonPanelSource;
using DalneNex.Connect.Common.Product;
using DalneNex.Connect.Common;
using Autodesk.AutoCAD.Geometry;
using Point = System.Windows.Point;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
using XDataUtils = DalneNex.Connect.AutoCAD.Utils.XDataUtils;

namespace DalneNex.Connect.AutoCAD
{
    public class ProductSelection : ProductSelectionBase
    {
        /// <summary>
        /// Class name of the feature given to the constructor; Initialize uses it to find the
        /// matching ribbon button.
        /// </summary>
        private string className;
        public ProductSelection(ApplicationSettings settings, ConnectFeatureInfo feature) : base(settings, feature)
        {
            className = feature.ClassName;
        }

        protected override ZenbeRixionInfo ConnectionInfo
        {
            // Null when settings or the active button are missing, so it can be read before
            // Initialize has run.
            get { return Settings?.ActiveButton?.ConnInfo; }
        }

        public new ApplicationSettings Settings
        {
            get
            {
                // A cast, not a conversion: if the base holds a settings object of another type,
                // this throws InvalidCastException.
                return (ApplicationSettings)base.Settings;
            }
            set
            {
                base.Settings = value;
            }
        }

        /// <summary>
        /// The BelviLix check is skipped when plain use is supported. Dataset info is set up even
        /// when initialisation fails.
        /// </summary>
        public override bool Initialize(params object[] parameters)
        {
            var result = InitializeWithoutBelviLixCheck(parameters);

            if (!Settings.PlainUseSupported)
            {
                // Whether the base initialization succeeded is combined with the loaded check, so
                // either one failing makes the result false.
                result &= ((MCUtils.IsBelviLixLoaded(true)));
                if (!result)
                {
                    ErrorUtils.ShowErrorMessage(Resources.BelviLixNotLoaded, ConnectErrorCode.InitializeFail);
                }
            }

            HandleDatasetInfoInit();

            return result;
        }

        public bool InitializeWithoutBelviLixCheck(params object[] parameters)
        {
            // The first button with a matching class name wins. With no match ActiveButton becomes
            // null, and later members that use ActiveButton.ConnSettings will throw.
            Settings.ActiveButton = Settings.AutoCADSettings.Buttons.ToList().FirstOrDefault(c => c.ClassName == className);

            return base.Initialize(parameters);
        }

        public DuctValues SelectDucts()
        {
            var inputData = new InputData();

            // A cancel inside the duct selection returns all-zero values rather than null.
            return inputData.GetAirFlowsAndPressuresFromDucts("Select ducts for air handling unit and accept with ENTER key or continue without data with ESC key");
        }

        public List<string> SelectProducts(string prompt, bool single)
        {
            var productIdList = new List<string>();
            SelectObjectsRetVal retVal = SelectObjectsRetVal.IF_SELECTION_CHANGE;
            var selectedHandles = ACADUtils.SelectObjects(prompt, ref retVal, single);
            if (retVal == SelectObjectsRetVal.IF_SELECTION_CANCEL)
            {
                // A cancel returns an empty list, which looks the same as a selection that yielded
                // no IDs.
                return productIdList;
            }

            foreach (var handle in selectedHandles)
            {
                // First() throws InvalidOperationException if FindMainParts returns an empty list
                // for the handle.
                var partToCheck = MagiComUtils.GetMagiComUtilsInstance().FindMainParts(new List<string>() { handle }, true).First();
                var xrecord = XDataUtils.GetXrecord(partToCheck, Settings.AppName, Settings.XRecordKeyManufacturerName);

                // The first object from another manufacturer, or without the xrecord, stops the
                // scan. For handles A, B, C with B foreign, only A's ID is returned.
                if (!Settings.ManufacturerName.Equals(xrecord))
                {
                    return productIdList;
                }

                var productId = XDataUtils.GetXrecord(partToCheck, Settings.AppName, Settings.XRecordKey);

                // IDs are not deduplicated: two handles with the same main part add the same ID
                // twice.
                if (productId != null)
                {
                    productIdList.Add(productId);
                }
            }
            return productIdList;
        }

        public bool BrowseProducts()
        {
            if (!Settings.PlainUseSupported && !MCUtils.IsBelviLixLoaded(MCUtils.DefaultMinimumVersion, true))
            {
                // The message is only shown; browsing still goes ahead below.
                ErrorUtils.ShowErrorMessage(Resources.BelviLixNotLoaded, ConnectErrorCode.InitializeFail);
            }
            return base.BrowseProducts(MCUtils.GetLanguage().Name, Settings.ActiveButton.ConnSettings, true);
        }

        public bool BrowseCustom(CustomFunctionInvokeHandler invokerHandler = null, bool checkBelviLixLoaded = false)
        {
            // The loaded check runs only when the caller asks for it, and a failed check still
            // does not stop the browse.
            if (checkBelviLixLoaded && !MCUtils.IsBelviLixLoaded(MCUtils.DefaultMinimumVersion, true))
            {
                ErrorUtils.ShowErrorMessage(Resources.BelviLixNotLoaded, ConnectErrorCode.InitializeFail);
            }
            return base.BrowseCustom(MCUtils.GetLanguage().Name, Settings.ActiveButton.ConnSettings, invokerHandler, true);
        }

        public void SetCustomLandingPage(string url, bool useConnectionSettings)
        {
            Settings.ActiveButton.ConnInfo.LandingPageUrl = url;
            // Setting IsCustom to the opposite of useConnectionSettings means passing true keeps
            // the regular connection settings while the new landing page is set.
            Settings.ActiveButton.ConnSettings.IsCustom = !useConnectionSettings;
        }

        protected override bool InsertProduct(ProductData productData)
        {
            // This overload gives the settings to the creator's constructor, while the dataset
            // overload passes them to Insert.
            var productCreator = new ProductCreator(Settings, productData);
            return productCreator.Insert();
        }

        protected override bool InsertProduct(ProductDataSet productDataSet)
        {
            var productCreator = new ProductCreator();
            return productCreator.Insert(Settings, productDataSet);
        }

        protected override void InsertHood(KitchenHood hood, bool isImport = false)
        {
            var service = new HoodService();
            // The hood is passed by ref, so the service may replace the caller's local reference.
            service.InsertHood(Settings, ref hood, isImport, false);
        }

        protected override void UpdateHood(KitchenHood oldHood, KitchenHood newHood)
        {
            var service = new HoodService();
            service.UpdateHood(Settings, oldHood, newHood);
        }

        protected override void ReplaceHood(KitchenHood oldHood, KitchenHood newHood)
        {
            var service = new HoodService();
            service.ReplaceHood(Settings, oldHood, newHood);
        }

        protected override bool InsertVentilationCeilingProductGroup(VentCeilingProductGroup productGroup)
        {
            var service = new VentilationCeilingService();
            return service.InsertProductGroup(Settings, productGroup);
        }

        protected override bool ImportVentCeilingProductToDrawing(List<VentilationCeilingProduct> products)
        {
            var service = new VentilationCeilingService();
            return service.ImportProducts(Settings, products);
        }

        protected override List<T> GetSelectedProductsData<T>(string prompt, bool singleOnly = false)
        {
            AcadHandlesList _;
            // The selected handles are discarded; callers that need them use the private overload.
            return GetSelectedProductsData<T>(prompt, out _, singleOnly);
        }

        protected override KitchenHood GetSelectedHoodData(string prompt)
        {
            // singleOnly limits the prompt to one object. A cancel gives null, which is passed on.
            var products = GetSelectedProductsData<KitchenHood>(prompt, out var selectedObjects, singleOnly: true);

            if (products == null)
            {
                return null;
            }

            // Only the first selected handle is used. The hood is rebuilt from that part's
            // xrecord, and the product list above serves only to detect a cancel.
            var partToCheck =
                MagiComUtils.GetMagiComUtilsInstance().FindMainParts(new List<string> { selectedObjects.First() }, true)
                    .First();

            var xrecord = XDataUtils.GetXrecord(partToCheck, Settings.AppName, Settings.XRecordKeyManufacturerName);

            if (!Settings.ManufacturerName.Equals(xrecord))
            {
                throw new Exception("Selected object is not " + Settings.ManufacturerName + " hood.");
            }

            // Unlike the list path, the handle stored on the hood is the main part, not the handle
            // the user picked.
            var hood = JsonConvert.DeserializeObject<KitchenHood>(XDataUtils.GetXrecord(partToCheck, Settings.AppName, Settings.XRecordKey));
            hood.ObjectHandle = partToCheck;
            return hood;
        }

        protected override List<VentilationCeilingProduct> GetSelectedVentilationCeilingProducts(string prompt)
        {
            var products = GetSelectedProductsData<VentilationCeilingProduct>(prompt, out var selectedObjects);

            if (products == null)
            {
                return null;
            }

            foreach (var product in products)
            {
                // ObjectHandle was set to the main part by GetSelectedProductsData, so the airflow
                // is read from the same part that holds the product data.
                product.Airflow = MagiComUtils.GetMagiComUtilsInstance().GetPartAttribute<double>(product.ObjectHandle, "/part/qv_set/ls");
            }

            return products;
        }

        protected override DeviceGroupArea GetKitchenDeviceGroupArea(DeviceGroupMeasure.DeviceGroupType groupType = DeviceGroupMeasure.DeviceGroupType.HoodAndEHU)
        {
            var service = new HoodService();

            // Only AreaWithoutHood asks for area dimensions. Every other group type, including the
            // default, asks for hood length and width.
            if (groupType == DeviceGroupMeasure.DeviceGroupType.AreaWithoutHood)
            {
                return service.MeasureKitchenDeviceGroupArea(false, "Measure the length of the area:", "Measure the width of the area:");
            }

            return service.MeasureKitchenDeviceGroupArea(false, "Measure the hood length:", "Measure the hood width:");
        }

        private List<T> GetSelectedProductsData<T>(string prompt, out AcadHandlesList selectedObjects, bool singleOnly = false) where T : SelectionToolProduct
        {
            selectedObjects = new AcadHandlesList();

            // Starts as accept so the ref argument has a value. SelectObjects overwrites it on
            // every pass.
            var retVal = SelectObjectsRetVal.IF_SELECTION_ACCEPT;
            var loopCount = 0;
            var listToReturn = new List<T>();

            // Prompting is capped at 1000 passes. If the cap is reached with no valid product, an
            // empty list is returned instead of null.
            for (var continueLoop = true; continueLoop && loopCount < 1000; loopCount++)
            {
                selectedObjects = ACADUtils.SelectObjects(prompt, ref retVal, singleOnly);
                // An accept result counts as an unusable pick: the message is shown and the user
                // is prompted again.
                if (retVal == SelectObjectsRetVal.IF_SELECTION_ACCEPT)
                {
                    ErrorUtils.ShowErrorMessage("Invalid selection");
                    continue;
                }

                if (retVal == SelectObjectsRetVal.IF_SELECTION_CANCEL)
                {
                    return null;
                }

                var parts = new Dictionary<string, string>();

                foreach (var idHandle in selectedObjects)
                {
                    // MText objects are skipped without error, so text picked together with
                    // products does not stop the selection.
                    if (!ACADUtils.IsMTEXTObject(idHandle))
                    {
                        var foundPart = MagiComUtils.GetMagiComUtilsInstance().FindMainParts(new List<string> { idHandle }, true).First();

                        if (foundPart != string.Empty)
                        {
                            var xrecord = XDataUtils.GetXrecord(foundPart, Settings.AppName, Settings.XRecordKeyManufacturerName);

                            if (!Settings.ManufacturerName.Equals(xrecord))
                            {
                                // A foreign or untagged object throws out of the method. This
                                // check is outside the try below, so the exception reaches the
                                // caller.
                                throw new Exception("Selected object is not " + Settings.ManufacturerName + " product.");
                            }

                            // The product ID is read from the selected handle's main part, which
                            // is also the key. When several handles share a main part, it is added
                            // only once.
                            var productId = XDataUtils.GetXrecord(foundPart, Settings.AppName, Settings.XRecordKey);
                            //Getting valid single return object
                            if (productId != null && !parts.ContainsKey(foundPart))
                            {
                                parts.Add(foundPart, productId);
                            }
                        }
                        else
                        {
                            throw new Exception("Selected object is not " + Settings.ManufacturerName + " product.");
                        }
                    }
                }

                // A failed deserialization or attribute read shows a message, but products built
                // before the failure are kept and returned.
                try
                {
                    foreach (var foundPart in parts)
                    {
                        var productToCreate = JsonConvert.DeserializeObject<T>(foundPart.Value);
                        var ventilationProduct = productToCreate as VentilationCeilingProduct;
                        // Only ventilation ceiling products carry an object handle. Other product
                        // types get their position data but no handle.
                        if (ventilationProduct != null)
                        {
                            ventilationProduct.ObjectHandle = foundPart.Key;
                        }
                        productToCreate.Position = MagiComUtils.GetMagiComUtilsInstance()
                            .GetPartAttribute<Point3D>(foundPart.Key, "/part/position/wcs");
                        productToCreate.Direction = MagiComUtils.GetMagiComUtilsInstance()
                            .GetPartAttribute<Vector3D>(foundPart.Key, "/part/direction/wcs");
                        productToCreate.Normal = MagiComUtils.GetMagiComUtilsInstance()
                            .GetPartAttribute<Vector3D>(foundPart.Key, "/part/normal/wcs");
                        listToReturn.Add(productToCreate);
                    }
                }
                catch (Exception)
                {
                    ErrorUtils.ShowErrorMessage("Getting product data failed.");
                }

                // When nothing was built, for example because every pick was MText, the user is
                // prompted again instead of getting an empty result.
                if (listToReturn.Count == 0)
                {
                    ErrorUtils.ShowErrorMessage("Invalid product selection.");
                    continue;
                }
                continueLoop = false;
            }

            return listToReturn;
        }

        protected override void FinalizeProductDataDataStream(ProductData productData)
        {
            // The part class ID is cast through int to the MagiQpdSrv enum to look up the part's
            // discipline.
            var disc = MagiQpdSrv.CProductSearch.disciplineOfPartClass((MagiQpdSrv.partClassId)(int)productData.PartClassID);

            // Data is finalized only for disciplines in the MCE list; for other parts this method
            // only resets the flags.
            if (MCUtils.MCEdisciplines.Contains(disc))
            {
                Settings.ActiveButton.ConnSettings.CreateFamilyDatabase = false;
                Settings.ActiveButton.ConnSettings.CreateSizeDatabase = true;
                ProductDataHandler.FinalizeData(Settings.ActiveButton.ConnSettings, productData);
            }

            // Whatever the discipline, the flags end as family database on and size database off,
            // so the size-only setting never outlasts the finalize call.
            Settings.ActiveButton.ConnSettings.CreateFamilyDatabase = true;
            Settings.ActiveButton.ConnSettings.CreateSizeDatabase = false;
        }

        protected override void UpdateConnectionInfo()
        {
            var settings = Settings.ActiveButton.ConnSettings;

            // The language and the cleared operation name and data are set on every call, whether
            // or not BelviLix is loaded.
            settings.Language = MCUtils.GetBelviLixLanguage();
            settings.OperationName = null;
            settings.OperationData = null;

            var isBelviLixLoaded = MCUtils.IsBelviLixLoaded(MCUtils.DefaultMinimumVersion, false);

            var marketArea = String.Empty;
            // When BelviLix is not loaded, MarketArea and AppVersion keep whatever values they
            // already had.
            if (isBelviLixLoaded)
            {
                if (MagiComUtils.GetMagiComUtilsInstance().IsBelviLixForHpvLoaded())
                {
                    marketArea = MagiComUtils.GetMagiComUtilsInstance().GetMarketAreaForHPV();
                }

                // This check runs after the HPV one, so when both products are loaded the MCE
                // market area wins.
                if (MagiComUtils.GetMagiComUtilsInstance().IsBelviLixForMceLoaded())
                {
                    marketArea = MagiComUtils.GetMagiComUtilsInstance().GetMarketAreaFoMCE();
                }

                settings.MarketArea = marketArea;

                var excludedVersion = MagiComUtils.GetMagiComUtilsInstance().GetExcludeVersion();
                // AppVersion is replaced only when a non-blank exclude version is returned.
                if (!String.IsNullOrWhiteSpace(excludedVersion))
                {
                    settings.AppVersion = excludedVersion;
                }
            }
        }

        protected override void SetOperationData(string operationName, object operationData)
        {
            var settings = Settings.ActiveButton.ConnSettings;

            settings.OperationName = operationName;
            // Kept until UpdateConnectionInfo clears both values on its next call.
            settings.OperationData = operationData;
        }

        protected override bool TryGetAndSetDatasetInfoToConnectionInfo()
        {
            // The settings and active button may be null here; the public overload receives the
            // null info and returns the result of its own checks.
            return TryGetAndSetDatasetInfoToConnectionInfo(Settings?.ActiveButton?.ConnInfo);
        }

        /// <summary>
        /// Returns false on any failure instead of throwing. A BelviLix build without dataset stream
        /// support only gets logged.
        /// </summary>
        public bool TryGetAndSetDatasetInfoToConnectionInfo(ZenbeRixionInfo info)
        {
            try
            {
                if (!HasBelviLixAccessSupportingGetDatasetStream())
                {
                    ErrorUtils.LogError("Required BelviLix API version not available for getting Dataset stream.",
                        errorCode: ConnectErrorCode.BelviLixApiVersionNotAvailable);

                    return false;
                }
                else
                {
                    return GetAndSetDatasetInfoToConnectionInfoIfValid(info);
                }
            }
            catch (Exception e)
            {
                ErrorUtils.LogError(Resources.ErrorGetBelviLixDatasetFailed, e,
                    errorCode: ConnectErrorCode.DatasetGetStreamFail);

                return false;
            }
        }

        protected bool HasBelviLixAccessSupportingGetDatasetStream()
        {
            // Passes a fixed minimum version number; older or unloaded BelviLix makes the dataset
            // stream unavailable.
            return MCUtils.IsBelviLixLoaded(20214200, true);
        }

        protected override System.IO.MemoryStream GetBelviLixDatasetStream()
        {
            // The stream comes straight from MagiCOM; this method does no version check of its
            // own.
            return MagiComUtils.GetMagiComUtilsInstance().GetDatasetStream();
        }

        public string GetUILanguage()
        {
            // Returns the BelviLix language, the same one UpdateConnectionInfo writes into the
            // connection settings.
            return MCUtils.GetBelviLixLanguage();
        }
    }
}
