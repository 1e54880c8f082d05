/*
 * Places products chosen in the connect UI into the AutoCAD drawing through the plugin's COM
 * layer. A single product passes a load and discipline check, has its active button resolved and
 * its data written to a temporary file. It then goes either to the command-based dialog or, by
 * part class, to a native path that registers the device in the project and optionally creates a
 * drawing object for the user to drag. Product sets become air device packages. The discipline
 * flags and settings set during the checks are instance state that later steps read, so the checks
 * must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Models;
using static DalneNex.Connect.Common.Resources;

using RenriRix.Data;
using RenriRix.Data.Cloud;
using RenriRix.Enums;

using BelviLix.Plugins.CAD.ACAD;
using BelviLix.Plugins.CAD.Ventilation;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using DalneNex.Connect.AutoCAD.Product;
using DalneNex.Connect.AutoCAD.Utils;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.ViewModels;
using DalneNex.Connect.Common.Views;
using BelviLix.Plugins.Services;
using RenriRix.Handlers;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
using BelviLix.AutoDesign.Common.Utils;

namespace DalneNex.Connect.AutoCAD
{
    public partial class ProductCreator
    {
        /// <summary>
        /// The document active when the creator was built; set in the parameterless constructor,
        /// which the other constructor chains to.
        /// </summary>
        protected Autodesk.AutoCAD.ApplicationServices.Document acadDoc;
        protected ApplicationSettings settings;
        private RenriRix.Data.ProductData productData;
        /// <summary>
        /// Set by IsBelviLixLoaded and read when the dialog path builds BelviLixProductDialog, so
        /// the check must run before a dialog insert.
        /// </summary>
        private bool isHPV = false;
        private bool isMCE = false;

        public ProductCreator(ApplicationSettings settings, ProductData productData)
            : this()
        {
            this.settings = settings;
            this.productData = productData;
        }
        public ProductCreator()
            : base()
        {
            this.acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        }
        public bool Insert()
        {
            // Provisional state; the end of this method always overwrites it with finished or
            // cancelled.
            productData.InsertState = InsertState.InsertServicesMissing;

            bool result = false;
            // Besides the availability check, this sets isHPV and isMCE from the discipline of the
            // product's part class.
            if (IsBelviLixLoaded(productData))
            {
                // Stores the resolved button in settings.ActiveButton, which the dialog fallback
                // below and FinalizeProductDataDataStream both read.
                result = UpdateActiveSettings(productData);
                if (result)
                {
                    // An empty path only shows a message inside SaveDatabaseToTempFile; the flow
                    // continues with it.
                    string qpdFile = SaveDatabaseToTempFile(productData);

                    // The product's own choice wins; a null value falls back to the active
                    // button's flag.
                    if (productData.UseBelviLixDialogs ?? settings.ActiveButton.UseBelviLixDialogs)
                    {
                        result = InsertProductToBelviLix(productData, qpdFile);
                    }
                    else
                    {
                        // Part classes 207 and 208 go to the ventilation path, 130 to the
                        // distribution box dialog, 301 to radiators and 1302 to radiator
                        // couplings. Any other class inserts nothing and keeps the true result
                        // from UpdateActiveSettings, so the state becomes finished.
                        switch (productData.PartClassID)
                        {
                            case 207:
                            case 208:
                                result = InsertVentilationDevice(productData);
                                break;
                            case 130:
                                result = InsertDistributionBox(productData, qpdFile);
                                break;
                            case 301:
                                result = InsertHeatingRadiator(productData);
                                break;
                            case 1302:
                                result = InsertRadiatorCoupling(productData);
                                break;
                            default:
                                break;
                        }
                    }

                }
            }
            // Overrides any state set further down, including the one BelviLixProductDialog wrote.
            productData.InsertState = result ? InsertState.InsertFinished : InsertState.InsertCancelled;
            return result;
        }

        /// <summary>
        /// Uses the same three steps as the other native inserts: register the device in the
        /// project, stop with success if no drawing instance is wanted, otherwise create the object
        /// and drag it at the returned height. A null handle counts as failure.
        /// </summary>
        private bool InsertRadiatorCoupling(RenriRix.Data.ProductData productData)
        {
            if (!AddDeviceToBelviLixProject(productData))
            {
                return false;
            }

            if (!this.productData.CreateInstanceToDrawing)
            {
                return true;
            }

            string handle = AddRadiatorCouplingDrawingObject(productData, out double height);
            if (handle == null)
            {
                return false;
            }

            // The drag list holds only the newly created object.
            return JiggObjects(new AcadHandlesList { handle }, height);
        }

        private bool InsertHeatingRadiator(RenriRix.Data.ProductData productData)
        {
            if (!AddDeviceToBelviLixProject(productData))
            {
                return false;
            }

            if (!this.productData.CreateInstanceToDrawing)
            {
                return true;
            }

            string handle = AddRadiatorDrawingObject(productData, out double height);
            if (handle == null)
            {
                return false;
            }

            return JiggObjects(new AcadHandlesList { handle }, height);
        }


        /// <summary>
        /// Only BatchAdd and Package sets are inserted; any other package type, or a failed check,
        /// returns false. The settings are replaced before the check runs.
        /// </summary>
        public bool Insert(ApplicationSettings applicationSettings, ProductDataSet productDataSet)
        {
            bool result = false;
            this.settings = applicationSettings;

            if (IsBelviLixLoaded(productDataSet))
            {
                switch (productDataSet.ProductPackageInfo.ProductPackageType)
                {
                    case ProductPackageType.BatchAdd:
                    case ProductPackageType.Package:
                        // Success is reported as soon as the package call returns; nothing from
                        // that call is checked here.
                        var creator = new VentilationCADService() as VentilationService;
                        creator.InsertAirDevicePackage(ProductPackageCreator.CreateAirDevicePackage(productDataSet));
                        result = true;
                        break;
                }
            }
            return result;
        }
        private bool InsertVentilationDevice(ProductData productData)
        {
            if (!AddDeviceToBelviLixProject(productData))
            {
                return false;
            }

            if (!this.productData.CreateInstanceToDrawing)
            {
                return true;
            }

            string handle = AddAirTerminalDeviceDrawingObject(productData, out double height);
            if (handle == null)
            {
                return false;
            }

            return JiggObjects(new AcadHandlesList { handle }, height);
        }

        /// <summary>
        /// The base point sits on the UCS z axis at the object's height, so the drag starts from
        /// its insertion level. Any exception from the transform or the drag becomes false.
        /// </summary>
        protected bool JiggObjects(AcadHandlesList handles, double height)
        {
            try
            {
                var basePoint = ACADUtils.TransformByUCSNoInverse(new Point3D(0, 0, height));
                JigglerUtils.Jigg(handles, basePoint, height);
                return true;
            }
            catch
            {
                return false;
            }


        }
        private string AddAirTerminalDeviceDrawingObject(ProductData productData, out double heightMm)
        {
            // The height is also returned to the caller, which uses it as the drag base height.
            heightMm = productData.AdditionalData.Position.Height;

            string userCode = productData.AdditionalData.UserCode;
            string systemId = productData.AdditionalData.VentilationData.SystemData.Id;
            float flowLps = productData.AdditionalData.VentilationData.AirFlow;

            // The user code is cut to its first 10 characters: "ABCDEFGHIJKL" becomes
            // "ABCDEFGHIJ", while "AB12" passes whole. A family insert is identified by ProductID,
            // any other by VariantID. The insertion point and x direction follow the current UCS,
            // but the normal stays world z.
            string handle = MagiComUtils.GetMagiComUtilsInstance().CreateAirTerminalDevice(
                productData.ClassName,
                userCode.Substring(0, Math.Min(10, userCode.Length)),
                productData.IsFamilyInsert ? productData.ProductID : productData.VariantID,
                productData.VariantID,
                BelviLix.Plugins.MagiDefines.GetTypeDefineByQPDClassName(productData.ClassName),
                systemId,
                ACADUtils.TransformByUCSNoInverse(new Point3D(0, 0, heightMm)),
                ACADUtils.TransformByUCS(new Vector3D(1, 0, 0)),
                new Vector3D(0, 0, 1),
                flowLps,
                0,
                0);

            return handle;
        }

        /// <summary>
        /// Registers the product's data stream with the project; a COM result of zero means
        /// success. A non-zero code shows a generic error and returns false. An exception, such as
        /// Substring on a null user code, returns false without a message.
        /// </summary>
        private bool AddDeviceToBelviLixProject(ProductData productData)
        {
            try
            {
                string userCode = productData.AdditionalData.UserCode;
                int result = MagiComUtils.GetMagiComUtilsInstance().AddDeviceToBelviLixProject(
                    productData.QpdStream,
                    productData.ClassName,
                    userCode.Substring(0, Math.Min(10, userCode.Length)),
                    productData.IsFamilyInsert ? productData.ProductID : productData.VariantID,
                    productData.VariantID);
                if (result != 0)
                {
                    ErrorUtils.ShowErrorMessage(string.Format("{0} {1}", Resources.ErrorToAddProduct, ConnectErrorCode.ProductCannotBeInserted));
                }
                return 0 == result;
            }
            catch
            {
                return false;
            }
        }
        private bool UpdateActiveSettings(ProductData productData)
        {
            AutoCADButton ActiveButton = null;
            // TakeActiveSettings fills the button through the ref argument; it is stored even when
            // the call reports failure.
            var result = MCUtils.TakeActiveSettings(settings, productData, ref ActiveButton);
            settings.ActiveButton = ActiveButton;
            return result;
        }

        private bool InsertProductToBelviLix(ProductData productData, string qpdFile)
        {
            // Must run before the dialog is created, so that an MCE product's data stream is built
            // with the size database.
            this.FinalizeProductDataDataStream(productData);
            var dialog = new BelviLixProductDialog(settings, productData, qpdFile, isHPV, isMCE);
            return dialog.Insert();
        }

        /// <summary>
        /// The dialog runs under the plugin's language culture, with the ventilation systems
        /// fetched before it opens. Only a confirmed dialog goes on to AddDistributionBox; a null
        /// product returns false.
        /// </summary>
        private bool InsertDistributionBox(ProductData productData, string qpdFile)
        {
            bool finalResult = false;
            using (new CultureSettings(MCUtils.GetBelviLixLanguage()))
            {
                var systems = CADSystemsService.GetVentilationSystems();

                if (productData != null)
                {
                    DistributionBoxInsertView window = new DistributionBoxInsertView();
                    var viewModel = new DistributionBoxVM(string.Format("{0} - Installation Properties", settings.AppName), productData,
                        Common.Enums.PluginPlatform.AutoCAD, systems);
                    // Lets the view model close its own window, which ends ShowDialog so that
                    // DialogResult can be read.
                    viewModel.CloseWindow = new Action(window.Close);
                    window.DataContext = viewModel;
                    window.ShowDialog();

                    finalResult = viewModel.DialogResult;
                    if (finalResult)
                    {
                        finalResult = AddDistributionBox(settings, viewModel.CurrentDistBox);
                    }
                }
            }
            return finalResult;
        }

        /// <summary>
        /// Stubs are drawn only when a series id of zero or more is configured; the default of -1
        /// skips them all.
        /// </summary>
        private void CreateDuctStubs(BelviLix.Plugins.MagiCOM.MagiComUtils magiCOM, string connHandle, string systemId, int systemTypeId, List<uint> ductSizeList, uint ductStubLen)
        {
            if (settings.DuctSettings.DuctSeriesId >= 0)
            {
                // The count comes back as a double; the loop runs while the index is below it.
                var connCount = magiCOM.GetPartAttribute<double>(connHandle, "Count(/Part/Connection)");
                for (int iConn = 0; iConn < connCount; iConn++)
                {
                    var ductSize = magiCOM.GetPartAttribute<int>(connHandle, string.Format("/part/connection[{0}]/DuctSize/Diameter", iConn));

                    // Each matching list entry creates a stub, so a size listed twice gives two
                    // stubs on the same connection.
                    for (int i = 0; i < ductSizeList.Count; i++)
                    {
                        if (ductSize == ductSizeList[i])
                        {
                            var position = magiCOM.GetPartAttribute<Point3D>(connHandle, string.Format("/part/connection[{0}]/position/wcs", iConn));
                            var direction = magiCOM.GetPartAttribute<Point3D>(connHandle, string.Format("/part/connection[{0}]/direction/wcs", iConn));
                            var normal = magiCOM.GetPartAttribute<Point3D>(connHandle, string.Format("/part/connection[{0}]/normal/wcs", iConn));
                            // The end point is the connection position moved along its direction
                            // by the stub length: position (100, 0, 0), direction (0, 1, 0) and
                            // length 20 give (100, 20, 0).
                            Point3D endPoint = new Point3D(position.X + direction.X * ductStubLen, position.Y + direction.Y * ductStubLen, position.Z + direction.Z * ductStubLen);
                            var normalVec = new Vector3D(normal.X, normal.Y, normal.Z);

                            // The series id is padded to six digits, so 42 is passed as "000042".
                            magiCOM.CreateDuct(connHandle, position, null, endPoint, systemId, systemTypeId, normalVec, settings.DuctSettings.DuctSeriesId.ToString("000000"), true, ductSize, 0, 0, true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Steps run in order: write the temporary product and model files, create the custom
        /// object with its model file and params, group the connection stubs into a package with
        /// it, let the user drag the set, and only then add duct stubs. Any exception shows its
        /// message and returns false.
        /// </summary>
        private bool AddDistributionBox(ApplicationSettings settings, DistributionBoxModel distBox)
        {
            bool result = false;
            try
            {
                // Replaces the instance settings, which CreateDuctStubs reads for the series id.
                this.settings = settings;

                if (this.IsBelviLixLoaded(distBox.Data))
                {
                    string qpdFile = this.SaveDatabaseToTempFile(distBox.Data);

                    if (!string.IsNullOrWhiteSpace(qpdFile))
                    {
                        string qmodelFile = QbaseHandler.GetQmodel(distBox.Data.QpdStream, distBox.Data.ClassID, distBox.Data.ProductID);
                        if (string.IsNullOrWhiteSpace(qmodelFile))
                        {
                            throw new Exception(@"Could not read Qmodel for " + distBox.Data.ProductID);
                        }

                        BelviLix.Plugins.MagiCOM.MagiComUtils magiCOM = BelviLix.Plugins.MagiCOM.MagiComUtils.GetMagiComUtilsInstance();

                        var distBoxHandle = magiCOM.CreateCustomObject(distBox.BelviLixSystem.ID, new Point3D(0, 0, distBox.BottomLevel), new Vector3D(1, 0, 0),
                            new Vector3D(0, 0, 1), "", distBox.Data.ProductID, "");
                        magiCOM.SetPartAttribute<string>(distBoxHandle, @"/Part/Geometry/Source[0]/QModel/Filename", qmodelFile);
                        // Params come from the modification whose OriginalID equals the product
                        // id, with attribute names compared in lower case. If no such modification
                        // exists, the null access throws and ends in the catch.
                        foreach (var attr in distBox.Data.Modifications.FirstOrDefault(z => z.OriginalID == distBox.Data.ProductID).ProductAttributes)
                        {
                            if (string.Equals(attr.Name.ToLower(), "qmodelparams"))
                            {
                                magiCOM.SetPartAttribute<string>(distBoxHandle, @"/Part/Geometry/Source[0]/QModel/Params", Convert.ToString(attr.Value));
                            }

                        }
                        AcadHandlesList handleList = new AcadHandlesList();
                        string connHandle = MCUtils.CreateConnectionStubs(distBoxHandle, distBox.Data.QpdStream, distBox.Data.ClassID, distBox.Data.ProductID, distBox.BelviLixSystem.ID);
                        if (!string.IsNullOrWhiteSpace(connHandle))
                        {
                            handleList.Add(connHandle);
                        }

                        // The package is built before the box handle is added to the list, so it
                        // lists only the stub handle.
                        magiCOM.CreateProductPackage(distBoxHandle, handleList, "All", "Hide", "Main", string.Empty);

                        handleList.Add(distBoxHandle);
                        // The drag base is the origin, unlike JiggObjects, which raises it to the
                        // insertion height.
                        JigglerUtils.Jigg(handleList, new Point3D(0, 0, 0));

                        // Stubs are 20 long and are created only for the sizes in the configured
                        // duct settings.
                        CreateDuctStubs(magiCOM, connHandle, distBox.BelviLixSystem.ID, (int)distBox.BelviLixSystem.SystemType, settings.DuctSettings.DuctSizeList, 20);

                        // The temporary files are removed only when every earlier step succeeded.
                        GenericUtils.DeleteTempFile(qmodelFile);
                        GenericUtils.DeleteTempFile(qpdFile);
                    }

                    result = true;
                }
            }
            catch (Exception e)
            {
                ErrorUtils.ShowErrorMessage(e.Message);
            }

            return result;
        }

        /// <summary>
        /// For a single product, replaces the discipline flags with fresh values. HPV is checked
        /// before MCE, so only one project check runs. Each failure shows an info message and
        /// returns false.
        /// </summary>
        private bool IsBelviLixLoaded(ProductData productData)
        {
            MCUtils.IsBelviLixLoaded(MCUtils.DefaultMinimumVersion, false);
            if (this.IsBelviLixLoaded())
            {
                MagiQpdSrv.disciplineId discipline =
                    MagiQpdSrv.CProductSearch.disciplineOfPartClass((MagiQpdSrv.partClassId)productData.PartClassID);
                this.isHPV = MCUtils.HPVdisciplines.Contains(discipline);
                this.isMCE = MCUtils.MCEdisciplines.Contains(discipline);
                if (this.isHPV)
                {
                    if (!BelviLix.Plugins.MagiCOM.MagiComUtils.GetMagiComUtilsInstance().IsBelviLixForHpvLoaded())
                    {
                        ErrorUtils.ShowInfoMessage(
                            string.Format("{0}{1}{2}", Resources.ErrorToAddProduct, Environment.NewLine,
                                Resources.ConnectToEPJProject));
                        return false;
                    }
                }
                else if (this.isMCE)

                {
                    if (!BelviLix.Plugins.MagiCOM.MagiComUtils.GetMagiComUtilsInstance().IsBelviLixForMceLoaded())
                    {
                        ErrorUtils.ShowInfoMessage(
                            string.Format("{0}{1}{2}", Resources.ErrorToAddProduct, Environment.NewLine,
                                Resources.ConnectToMEPProject));
                        return false;
                    }
                }

                return true;
            }

            ErrorUtils.ShowInfoMessage(string.Format("{0}{1}{2}", Resources.ErrorToAddProduct, Environment.NewLine,
                Resources.InstallBelviLixVersion));

            return false;
        }

        /// <summary>
        /// The flags accumulate with OR across the whole set and across any earlier call on this
        /// instance, so a mixed set raises both. The HPV project check then takes precedence and
        /// the MCE check is skipped.
        /// </summary>
        private bool IsBelviLixLoaded(ProductDataSet productDataSet)
        {
            if (this.IsBelviLixLoaded())
            {
                foreach (ProductData productData in productDataSet.ProductDataList)
                {
                    MagiQpdSrv.disciplineId discipline =
                        MagiQpdSrv.CProductSearch.disciplineOfPartClass((MagiQpdSrv.partClassId)productData
                            .PartClassID);
                    this.isHPV |= MCUtils.HPVdisciplines.Contains(discipline);
                    this.isMCE |= MCUtils.MCEdisciplines.Contains(discipline);
                }

                if (this.isHPV)
                {
                    if (!BelviLix.Plugins.MagiCOM.MagiComUtils.GetMagiComUtilsInstance().IsBelviLixForHpvLoaded())
                    {
                        ErrorUtils.ShowInfoMessage(
                            string.Format("{0}{1}{2}", Resources.ErrorToAddProduct, Environment.NewLine,
                                Resources.ConnectToEPJProject));
                        return false;
                    }
                }
                else if (this.isMCE)

                {
                    if (!BelviLix.Plugins.MagiCOM.MagiComUtils.GetMagiComUtilsInstance().IsBelviLixForMceLoaded())
                    {
                        ErrorUtils.ShowInfoMessage(
                            string.Format("{0}{1}{2}", Resources.ErrorToAddProduct, Environment.NewLine,
                                Resources.ConnectToMEPProject));
                        return false;
                    }
                }

                return true;
            }

            ErrorUtils.ShowInfoMessage(string.Format("{0}{1}{2}", Resources.ErrorToAddProduct, Environment.NewLine,
                Resources.InstallBelviLixVersion));

            return false;
        }

        /// <summary>
        /// This version check is the gate both overloads use before looking at disciplines.
        /// </summary>
        private bool IsBelviLixLoaded()
        {
            return MCUtils.IsBelviLixLoaded(MCUtils.DefaultMinimumVersion, true);
        }
        /// <summary>
        /// A null or empty path shows a missing-data message; each caller decides whether to go on.
        /// </summary>
        private string SaveDatabaseToTempFile(ProductData productData)
        {
            string qpdFile = GenericUtils.SaveDatabaseFile(productData);
            if (string.IsNullOrEmpty(qpdFile))
            {
                DalneNex.Connect.Common.ErrorUtils.ShowErrorMessage(Resources.MissingQPD);
            }
            return qpdFile;
        }
        protected void FinalizeProductDataDataStream(ProductData productData)
        {
            // Reads the active button's connection, so UpdateActiveSettings must already have set
            // ActiveButton.
            FinalizeProductDataDataStream(this.settings.ActiveButton.ConnSettings, productData);
        }
        /// <summary>
        /// Only for MCE disciplines, the data is finalized with size rather than family database
        /// creation. Afterwards the flags are set to family true and size false, the
        /// ConnectionSettings defaults, not to whatever they held before. For other disciplines,
        /// info and productData are left unchanged.
        /// </summary>
        public static void FinalizeProductDataDataStream(RenriRix.Data.ZenbeRixionInfo info, ProductData productData)
        {
            MagiQpdSrv.disciplineId discipline = MagiQpdSrv.CProductSearch.disciplineOfPartClass((MagiQpdSrv.partClassId)productData.PartClassID);
            if (MCUtils.MCEdisciplines.Contains(discipline))
            {
                info.CreateFamilyDatabase = false;
                info.CreateSizeDatabase = true;
                RenriRix.Handlers.ProductDataHandler.FinalizeData(info, productData);
                info.CreateFamilyDatabase = true;
                info.CreateSizeDatabase = false;
            }
        }
    }
}
