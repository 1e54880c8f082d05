/*
 * Base class for plugin applications that run ventilation product commands against a CAD model.
 * Each command gathers input through VentilationService or SpaceService, hands it to
 * VentilationConnModule to get devices or a parsed project, usually confirms in a dialog, then
 * inserts, updates, replaces or deletes devices and records statistics for each placement that
 * returns a non-empty result. The room, import and update commands store the pre-edit and
 * post-edit data in SpaceProjectIn/SpaceProjectReturned or ProductSetIn/ProductSetReturned before
 * opening a ProgressbarView. The view's callback (PlaceDevices, ExecutePostRoomOperations or
 * ExecuteUpdateProductOperations) reads those properties, so they must be set before the dialog
 * runs. The three services are static and are not assigned anywhere in this class.
 */
using BelviLix.Plugins.Application.Space;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Application.Views;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Extensions;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Extensions;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Services;
using BelviLix.Plugins.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AirDevicePipingSystemsSelectionView = BelviLix.Plugins.Application.Views.AirDevicePipingSystemsSelectionView;
using Media3D = System.Windows.Media.Media3D;
using System.Windows.Media.Media3D;
using InsertProductsViewModel = BelviLix.Plugins.Application.ViewModels.InsertProductsViewModel;
using InsertProductsViewModelNew = BelviLix.Plugins.Application.ViewModels.InsertProductsViewModelNew;
using InsertProductsViewNew = BelviLix.Plugins.Application.Views.InsertProductsViewNew;
using LinkToProjectView = BelviLix.Plugins.Application.Views.LinkToProjectView;
using LinkToProjectViewModel = BelviLix.Plugins.Application.ViewModels.LinkToProjectViewModel;
using RoomSelectionTypeView = BelviLix.Plugins.Application.Views.RoomSelectionTypeView;
using RoomSelectionTypeViewModel = BelviLix.Plugins.Application.ViewModels.RoomSelectionTypeViewModel;
using UploadImportSpacesView = BelviLix.Plugins.Application.Views.UploadImportSpacesView;
using UploadImportSpacesViewModel = BelviLix.Plugins.Application.ViewModels.UploadImportSpacesViewModel;
using Action = BelviLix.Plugins.Statistics.Action;
using CustomerDataCS = BelviLix.Plugins.Models.CustomerData;
using Forms = System.Windows.Forms;

namespace BelviLix.Plugins.Application.Ventilation
{
    using Space = BelviLix.Plugins.Models.Spaces.Space;

    #region Class VentilationApplication

    public abstract class VentilationApplication : BasePluginApplication
    {
        /// <summary>
        /// Static, so one SpaceService is shared by all instances of every subclass; CommandDesign
        /// and EditRoom do nothing while it is null.
        /// </summary>
        protected static SpaceService SpaceService;
        /// <summary>
        /// Static and shared; nearly every command uses it to read CAD data and perform the insert,
        /// and it is also passed into the SpaceService placement, update and replace calls.
        /// </summary>
        protected static VentilationService VentilationService;
        /// <summary>
        /// Used in this class only to list the heating and cooling systems offered in the fan coil
        /// system dialog.
        /// </summary>
        protected static PipingService PipingService;

        /// <summary>
        /// Starts every selection-tool operation; the room and view commands reach it through
        /// SpaceConnModule.
        /// </summary>
        protected VentilationConnectionModule VentilationConnModule;

        /// <summary>
        /// Subclasses return room settings for the given ids; nothing in this class calls it.
        /// </summary>
        public abstract RoomSettings GetRoomSettings(List<string> idList);

        /// <summary>
        /// EditRoom and ViewRoomAirDistribution call it with the array built by a caller-supplied
        /// allowance function, and pass the returned list on as the piping systems of the
        /// operation.
        /// </summary>
        public abstract List<BelviLixProjectSystem> VentilationSystemsSelection(object[] values);

        public VentilationApplication(string pluginName)
            : base(pluginName)
        {
        }

        /// <summary>
        /// Post-edit project that is read by the PlaceDevices and ExecutePostRoomOperations
        /// callbacks and by the DuctComponentsToLast comparer, so it must be assigned before
        /// sorting or opening the progress dialog.
        /// </summary>
        public SpaceProject SpaceProjectReturned { get; set; }
        /// <summary>
        /// Pre-edit project as selected in the model; ExecutePostRoomOperations matches its spaces
        /// to the returned ones by index to find original instances and levels.
        /// </summary>
        public SpaceProject SpaceProjectIn { get; set; }
        /// <summary>
        /// Products chosen for update before editing; ExecuteUpdateProductOperations looks up the
        /// original instance here by Id.
        /// </summary>
        public ProductSet ProductSetIn { get; set; }
        /// <summary>
        /// Product set returned by the module after editing; its executable instances drive
        /// ExecuteUpdateProductOperations and its AirDevices resolve each FamilyId.
        /// </summary>
        public ProductSet ProductSetReturned { get; set; }

        /// <summary>
        /// The `as` cast yields null unless the assigned module is a SpaceConnectionModule, and the
        /// room, view and import commands dereference this property directly.
        /// </summary>
        protected SpaceConnectionModule SpaceConnModule => VentilationConnModule as SpaceConnectionModule;

        /// <summary>
        /// Shows the room selection type dialog modally and returns the chosen type. roomHeight is
        /// both the default shown in the dialog and, through ref, the result. It is overwritten
        /// with the dialog's height only when a real type other than PickPoint was chosen, so
        /// Undefined or PickPoint leave the caller's value unchanged.
        /// </summary>
        public static RoomSelectionType RoomTypeSelection(ref double roomHeight, bool polygonAreaSupported = true,
            bool singleRoomOnly = true, bool firstSelection = true)
        {
            RoomSelectionTypeViewModel viewModel = new RoomSelectionTypeViewModel(roomHeight, polygonAreaSupported);
            RoomSelectionTypeView view = new RoomSelectionTypeView(viewModel, singleRoomOnly, firstSelection);
            view.ShowDialog();

            if (viewModel.SelectedType.SelType != RoomSelectionType.Undefined &&
                viewModel.SelectedType.SelType != RoomSelectionType.PickPoint)
            {
                roomHeight = viewModel.RoomHeightLevel;
            }

            return viewModel.SelectedType.SelType;
        }

        /// <summary>
        /// Convenience overload that maps the flag onto InsertMode: true gives InsertWithInfo and
        /// false gives Insert; the other arguments pass through unchanged.
        /// </summary>
        public virtual void CommandInsert(Version pluginVersion, bool showInsertView = false,
            InsertProductsViewConfig viewConfig = null, int operation = 0)
        {
            CommandInsert(pluginVersion, showInsertView ? InsertMode.InsertWithInfo : InsertMode.Insert, viewConfig, operation);
        }

        /// <summary>
        /// The module runs the selection and returns a device, or null when there is nothing to
        /// insert. The service then places it and returns a result string, where null means nothing
        /// was inserted. That string fills the statistics argument slot that
        /// CommandInsertMultipleProducts fills with the selected variant's product code.
        /// </summary>
        public virtual void CommandInsert(Version pluginVersion, InsertMode insertMode,
            InsertProductsViewConfig viewConfig = null, int operation = 0)
        {
            AirDevice device = VentilationConnModule.StartInsertOperation(pluginVersion, CustomerData.ApplicationName, operation);

            if (device != null)
            {
                string autocadResult = VentilationService.InsertAirDevice(device, insertMode, viewConfig);
                if (autocadResult != null)
                {
                    AddStatistics(this, Action.InsertNew, device.GetProductCodeAll(), autocadResult, device.StatisticsProductClass(), device.StatisticsCustomClass());
                }
            }
        }

        /// <summary>
        /// Statistics are written for every device in the set, but only when the service reports
        /// that the whole batch was inserted. Here the variant code comes from each device rather
        /// than from an insert result.
        /// </summary>
        public virtual void CommandInsertMultipleProducts(Version pluginVersion, InsertProductsViewConfig viewConfig = null)
        {
            var devices = VentilationConnModule.StartMultipleInsertOperation(pluginVersion, CustomerData.ApplicationName);

            if (devices != null && VentilationService.InsertMultipleProducts(devices, viewConfig))
            {
                foreach (AirDevice device in devices.AirDevices)
                {
                    AddStatistics(this, Action.InsertNew, device.GetProductCodeAll(), device.GetSelectedVariantProductCodeAll(), device.StatisticsProductClass(), device.StatisticsCustomClass());
                }
            }
        }

        /// <summary>
        /// Same flow as CommandInsert, but it uses the InsertAirDevice overload that takes the
        /// plain showInsertView flag instead of an InsertMode.
        /// </summary>
        public virtual void CommandInsertClimateBeam(Version pluginVersion, bool showInsertView = false)
        {
            ClimateBeam climateBeam = VentilationConnModule.StartInsertClimateBeamOperation(pluginVersion, CustomerData.ApplicationName);

            if (climateBeam != null)
            {
                string autocadResult = VentilationService.InsertAirDevice(climateBeam, showInsertView);
                if (autocadResult != null)
                {
                    AddStatistics(this, Action.InsertNew, climateBeam.GetProductCodeAll(), autocadResult, climateBeam.StatisticsProductClass(), climateBeam.StatisticsCustomClass());
                }
            }
        }

        /// <summary>
        /// Before any product selection, the user picks heating and cooling systems. The same
        /// pipingSystems list instance is handed to the dialog's view model and later to
        /// InsertAirDevice, alongside the chosen insertMode.
        /// </summary>
        public virtual void CommandInsertFanCoil(InsertMode insertMode, bool userPipeSelection = true,
            PlatformSettings platformSettings = null, InsertProductsViewConfig viewConfig = null)
        {
            List<BelviLixProjectSystem> pipingSystems = new List<BelviLixProjectSystem>();

            AirDevicePipingSystemsSelectionViewModel viewModel = new AirDevicePipingSystemsSelectionViewModel(
                false, PipingService.GetHeatingAndCoolingSystems(),
                pipingSystems);

            AirDevicePipingSystemsSelectionView view = new AirDevicePipingSystemsSelectionView(ref viewModel);
            bool? resultView = view.ShowDialog();
            // Cancel button clicked, no further operation
            if (resultView == false)
            {
                return;
            }

            // Only an explicit false result ends the command, so a null dialog result continues.
            // The module starts from the view model that was passed by ref to the dialog.
            FanCoil fanCoil = VentilationConnModule.StartInsertFanCoilOperation(viewModel);
            if (fanCoil == null)
            {
                return;
            }

            // No view config is passed for fan coils; the piping systems list is the fourth
            // argument.
            string autocadResult = VentilationService.InsertAirDevice(fanCoil, insertMode, null, pipingSystems);
            if (autocadResult != null)
            {
                AddStatistics(this, Action.InsertNew, fanCoil.GetProductCodeAll(), autocadResult, fanCoil.StatisticsProductClass(), fanCoil.StatisticsCustomClass());
            }
        }

        /// <summary>
        /// Keeps asking for an object until a fan coil is picked. A pick reported as cancelled ends
        /// the command at once. A pick of any other product shows a warning whose result feeds the
        /// loop condition: Cancel stops retrying and OK asks again. When the service sets
        /// dontShowMessageBox, the warning offers only OK and the command ends after it.
        /// </summary>
        public virtual void CommandViewFanCoil(string userPrompt)
        {
            FanCoil fanCoil = null;
            // Starts as OK so the loop body runs at least once.
            Forms.DialogResult dialogResult = Forms.DialogResult.OK;
            while (fanCoil == null && dialogResult != Forms.DialogResult.Cancel)
            {
                bool cancelled;
                bool dontShowMessageBox = false;
                AirDevice airDevice = VentilationService.GetAirDevice(out cancelled, out dontShowMessageBox, userPrompt);
                if (cancelled)
                {
                    return;
                }

                fanCoil = airDevice as FanCoil;

                if (fanCoil == null)
                {
                    dialogResult = Forms.MessageBox.Show($"Selected object is not {CustomerDataCS.CustomerSpecificData.ManufacturerName} fan coil product.{Environment.NewLine}Please select a correct product.",
                        $"{CustomerDataCS.CustomerSpecificData.ApplicationName} {CustomerDataCS.CustomerSpecificData.PluginAppVersion.ToStringType()}",
                        dontShowMessageBox ? Forms.MessageBoxButtons.OK : Forms.MessageBoxButtons.OKCancel,
                        Forms.MessageBoxIcon.Hand);

                    if (dontShowMessageBox)
                    {
                        return;
                    }
                }
            }

            // fanCoil is null here only when Cancel on the warning ended the loop.
            if (fanCoil != null)
            {
                VentilationConnModule.StartViewFanCoilOperation(fanCoil);
            }
        }

        /// <summary>
        /// Selects placed products, asks the module for an updated product set and marks each
        /// returned instance as Update or Replace against its original. After the user confirms in
        /// InsertProductsView, both sets are stored and ExecuteUpdateProductOperations runs under a
        /// progress dialog sized by the returned instance count.
        /// </summary>
        public virtual void UpdateProductsCommand(Version pluginVersion, InsertProductsViewConfig viewConfig,
            List<BelviLixProjectSystem> ventilationSystems, List<BelviLixProjectSystem> pipingSystems = null)
        {
            ProductSet productsIn = VentilationService.SelectProductsToUpdate();
            if (productsIn != null)
            {
                // With a null list the lifted comparison is false, so null and empty selections
                // both end the command silently.
                if (productsIn.ProductInstances?.Count > 0)
                {
                    ProductSet parsedSpaceProject =
                        VentilationConnModule.StartUpdateProductsOperation(productsIn, pluginVersion,
                            CustomerData.ApplicationName);

                    if (parsedSpaceProject == null)
                    {
                        return;
                    }

                    // Define operation types for all the products 
                    DefineOperationTypeProducts(ref productsIn, ref parsedSpaceProject);

                    // The dialog gets both sets after their operation types are set, along with
                    // the caller's ventilation and piping systems.
                    InsertProductsView view = new InsertProductsView(new InsertProductsViewModel(productsIn,
                        parsedSpaceProject, ventilationSystems, pipingSystems, viewConfig));
                    bool? result = view.ShowDialog();

                    if (result == true)
                    {
                        // These must be assigned before the progress dialog opens, because the
                        // callback reads the properties instead of taking parameters.
                        ProductSetIn = productsIn;
                        ProductSetReturned = parsedSpaceProject;
                        ProgressbarView progressView = new ProgressbarView(CustomerData.ApplicationName,
                            Properties.Resources.ProgressbarInfoText,
                            parsedSpaceProject.ProductInstances.Count,
                            ExecuteUpdateProductOperations);

                        progressView.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// A null systems list ends the command before any selection is started.
        /// </summary>
        public virtual void CommandInsertRoofHoodPackage(Version pluginVersion, List<BelviLixProjectSystem> systems = null)
        {
            if (systems == null)
            {
                return;
            }

            AirDevicePackage package = VentilationConnModule.StartAirDevicePackageInsertOperation(pluginVersion, CustomerData.ApplicationName);
            if (package != null)
            {
                AirDevicePackageViewModel vm = new AirDevicePackageViewModel(package, systems);
                InsertAirDevicePackageView view = new InsertAirDevicePackageView(vm, CustomerData);

                bool? result = view.ShowDialog();
                package = vm.DevicePackage;
                if (result == true)
                {
                    string autocadResult = VentilationService.InsertAirDevicePackage(package);
                    // Success here is judged by comparison with string.Empty, not null.
                    if (autocadResult != string.Empty)
                    {
                        // The package record uses the first device's product code with the
                        // package's own statistics classes. An included roof inlet gets a second
                        // record with its variant's product code.
                        AddStatistics(this, Action.InsertNew, package.Devices.First().GetProductCodeAll(), autocadResult, package.StatisticsProductClass(), package.StatisticsCustomClass());

                        if (package.IncludesRoofInlet)
                        {
                            RoofInlet inlet = package.Inlet;
                            AddStatistics(this, Action.InsertNew, inlet.GetProductCodeAll(), inlet.GetVariant.GetProductCodeAll(), inlet.StatisticsProductClass(), inlet.StatisticsCustomClass());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Duct data read from the model is passed to the module together with the version and
        /// application name; without duct data no selection starts.
        /// </summary>
        public virtual void CommandInsertSilencer(Version pluginVersion)
        {
            DuctData ductData = VentilationService.ReadDuctData(CustomerData.ApplicationName);
            if (ductData == null)
            {
                return;
            }

            Silencer device = VentilationConnModule.StartInsertSilencerOperation(pluginVersion, CustomerData.ApplicationName, ductData);
            if (device != null)
            {
                // InsertSilencer takes no view config, unlike the duct accessory path.
                string autocadResult = VentilationService.InsertSilencer(device);
                if (autocadResult != string.Empty)
                {
                    AddStatistics(this, Action.InsertNew, device.GetProductCodeAll(), autocadResult, device.StatisticsProductClass(), device.StatisticsCustomClass());
                }
            }
        }

        /// <summary>
        /// productClass defaults to the silencer class string and is forwarded to the module. When
        /// the returned accessory is a Silencer, PostProcessSilencer copies the elbow duct id and
        /// sets IsBend from its port geometry before insertion.
        /// </summary>
        public virtual void CommandInsertDuctAccessory(Version pluginVersion, InsertProductsViewConfig viewConfig = null, string productClass = "dSilencerType")
        {
            DuctData ductData = VentilationService.ReadDuctData(CustomerData.ApplicationName);
            if (ductData == null)
            {
                return;
            }

            AirDevice accessory = VentilationConnModule.StartInsertDuctAccessoryOperation(pluginVersion, CustomerData.ApplicationName, ductData, productClass);
            if (accessory == null)
            {
                return;
            }

            if (accessory is Silencer silencer)
            {
                PostProcessSilencer(ref silencer, ductData);
            }

            string autocadResult = VentilationService.InsertDuctAccessory(accessory, viewConfig, false);
            if (autocadResult != string.Empty)
            {
                AddStatistics(this, Action.InsertNew, accessory.GetProductCodeAll(), autocadResult, accessory.StatisticsProductClass(), accessory.StatisticsCustomClass());
            }
        }

        /// <summary>
        /// Reads fan duct data, forwarding bendIsAllowed and the application name followed by a
        /// colon, then starts a fan operation in Insert mode. It inserts through the duct accessory
        /// path with true as the third argument, and only a non-blank result counts as success.
        /// </summary>
        public virtual void CommandInsertDuctFan(string pluginPlatform, Version pluginVersion, InsertProductsViewConfig viewConfig, bool bendIsAllowed = true)
        {
            FanDuctData ductData = VentilationService.ReadFanDuctData(CustomerData.ApplicationName + ":", bendIsAllowed);

            if (ductData == null)
            {
                return;
            }

            Fan fan = VentilationConnModule.StartInsertFanOperation(pluginPlatform, pluginVersion, CustomerData.ApplicationName, ConnectionMode.Insert, ductData);

            if (fan == null)
            {
                return;
            }

            string autocadResult = VentilationService.InsertDuctAccessory(fan, viewConfig, true);

            if (!string.IsNullOrWhiteSpace(autocadResult))
            {
                AddStatistics(this, Action.InsertNew, fan.GetProductCodeAll(), autocadResult, fan.StatisticsProductClass(), fan.StatisticsCustomClass());
            }
        }

        /// <summary>
        /// Same flow as CommandInsertDuctFan, except that the duct data comes from the caller
        /// instead of being read from the model.
        /// </summary>
        public void InsertDuctFan(string pluginPlatform, Version pluginVersion, InsertProductsViewConfig viewConfig, FanDuctData ductData, bool bendIsAllowed = true)
        {
            if (ductData == null)
            {
                return;
            }

            Fan fan = VentilationConnModule.StartInsertFanOperation(pluginPlatform, pluginVersion, CustomerData.ApplicationName, ConnectionMode.Insert, ductData);

            if (fan == null)
            {
                return;
            }

            string autocadResult = VentilationService.InsertDuctAccessory(fan, viewConfig, true);

            if (!string.IsNullOrWhiteSpace(autocadResult))
            {
                AddStatistics(this, Action.InsertNew, fan.GetProductCodeAll(), autocadResult, fan.StatisticsProductClass(), fan.StatisticsCustomClass());
            }
        }

        /// <summary>
        /// The FanDuctData passed by ref is the object later given to the fan operation, so
        /// whatever the service writes into it while the user picks the fan carries into the
        /// Update-mode operation. Together with the selected variant it seeds that operation, and
        /// statistics record Action.Update instead of InsertNew.
        /// </summary>
        public virtual void CommandUpdateDuctFan(string pluginPlatform, Version pluginVersion, InsertProductsViewConfig viewConfig)
        {
            FanDuctData originalDuctData = new FanDuctData();
            AirDeviceVariant selectedVariant = VentilationService.SelectDuctFanForUpdate(ref originalDuctData);

            if (selectedVariant == null)
            {
                return;
            }

            Fan fan = VentilationConnModule.StartInsertFanOperation(pluginPlatform, pluginVersion, CustomerData.ApplicationName, ConnectionMode.Update, originalDuctData, selectedVariant);

            if (fan == null)
            {
                return;
            }

            string autocadResult = VentilationService.InsertDuctAccessory(fan, viewConfig, true);
            if (!string.IsNullOrWhiteSpace(autocadResult))
            {
                AddStatistics(this, Action.Update, fan.GetProductCodeAll(), autocadResult, fan.StatisticsProductClass(), fan.StatisticsCustomClass());
            }
        }

        /// <summary>
        /// Returns the variant of the fan the user picks, or null; the duct data filled during the
        /// pick is not returned.
        /// </summary>
        public virtual AirDeviceVariant CommandViewDuctFan()
        {
            FanDuctData originalDuctData = new FanDuctData();
            AirDeviceVariant selectedVariant = VentilationService.SelectDuctFanForUpdate(ref originalDuctData);

            if (selectedVariant == null)
            {
                return null;
            }

            return selectedVariant;
        }

        /// <summary>
        /// Extracts a file into the application's temp folder and then lets the module build a
        /// device from that folder. A failed extraction or a null device stops before anything is
        /// inserted.
        /// </summary>
        public virtual void CommandImportDuctAccessory(InsertProductsViewConfig viewConfig)
        {
            string applicationTempPath = Utils.GetApplicationTempPath(CustomerData.ApplicationName);
            if (!Utils.ExtractFile(applicationTempPath))
            {
                return;
            }

            AirDevice device = VentilationConnModule.StartImportAirDeviceOperation(applicationTempPath);

            if (device == null)
            {
                return;
            }

            string autocadResult = VentilationService.InsertDuctAccessory(device, viewConfig, true);

            if (!string.IsNullOrWhiteSpace(autocadResult))
            {
                AddStatistics(this, Action.InsertNew, device.GetProductCodeAll(), autocadResult, device.StatisticsProductClass(), device.StatisticsCustomClass());
            }
        }

        /// <summary>
        /// Selects polygon-shaped spaces, asks the module to design them and marks every returned
        /// product as Insert. Each space's level is copied from the matching selected space, the
        /// user confirms in the insert view, and everything is placed via PlaceDevices under a
        /// progress dialog.
        /// </summary>
        public virtual void CommandDesign(Version pluginVersion, InsertProductsViewConfig viewConfig)
        {
            if (SpaceService == null)
            {
                return;
            }

            SpaceProject project = SpaceService.SpaceSelection("Select spaces", false, RoomSelectionType.SelectSpace, 0.0, SupportedRoomShapes.Polygons, false);

            // The null-conditional covers a null project as well as a null list; an empty list
            // also ends the command.
            if (project?.SpaceList == null || project.SpaceList?.Count == 0)
            {
                return;
            }

            SpaceProjectReturned = SpaceConnModule.StartDesignRoomsOperation(pluginVersion, CustomerData.ApplicationName, project);

            if (SpaceProjectReturned != null)
            {
                foreach (Space space in SpaceProjectReturned.SpaceList)
                {
                    // Every product returned by a design run is new, so each is marked Insert
                    // before the dialog shows it.
                    space.ProductInstances.ForEach(instance => { instance.Operation = ProductInstance.OperationType.Insert; });

                    try
                    {
                        // Levels are matched by space Id. When no selected space has that Id, Find
                        // returns null and the exception is swallowed, leaving the space's level
                        // as the module returned it.
                        space.Level = project.SpaceList.Find(room => { return room.Id == space.Id; }).Level;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                if (!SpaceService.ShowInsertProductsView(SpaceProjectReturned, viewConfig))
                {
                    return;
                }

                // Example: spaces with 3 and 2 products give a maximum of 5. PlaceDevices advances
                // the bar once per product it visits, which are only those with
                // CanExecuteOperation set.
                int max = 0;

                SpaceProjectReturned.SpaceList.ForEach(space => { max += space.ProductInstances.Count; });

                ProgressbarView view = new ProgressbarView(CustomerData.ApplicationName,
                    Properties.Resources.ProgressbarInfoText,
                    max,
                    PlaceDevices);

                view.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the project link dialog modally with this application and the connection module;
        /// nothing runs here after the dialog closes.
        /// </summary>
        public virtual void CommandLinkToProjectView(Version pluginVersion, bool showInsertView = false, InsertProductsViewConfig viewConfig = null)
        {
            var dialogViewModel = new LinkToProjectViewModel();
            LinkToProjectView view = new LinkToProjectView(dialogViewModel, this, VentilationConnModule);
            view.ShowDialog();
        }

        /// <summary>
        /// Progress callback for CommandDesign that walks SpaceProjectReturned space by space.
        /// Executable products marked Insert are placed with their device, which is looked up by
        /// FamilyId. Other executable products are skipped but still counted so the bar keeps
        /// moving. It closes the view and returns true.
        /// </summary>
        public bool PlaceDevices(ProgressbarView view)
        {
            int nProductsPlaced = 0;

            foreach (Space space in SpaceProjectReturned.SpaceList)
            {
                foreach (ProductInstance product in space.ProductInstances.FindAll(prod => prod.CanExecuteOperation))
                {
                    if (product.Operation != ProductInstance.OperationType.Insert)
                    {
                        nProductsPlaced++;
                        view.UpdateStatus(nProductsPlaced);
                        continue;
                    }

                    AirDevice device = SpaceProjectReturned.AirDevices.Find(d => d.ID == product.FamilyId);

                    string autocadResult = SpaceService.PlaceAirDevice(space, device, product, VentilationService);
                    // Only a non-empty result counts as a placement for statistics.
                    if (autocadResult != null && !String.IsNullOrEmpty(autocadResult))
                    {
                        AddStatistics(this, Action.InsertNew, device.GetProductCodeAll(), autocadResult, device.StatisticsProductClass(), device.StatisticsCustomClass());
                    }

                    nProductsPlaced++;
                    view.UpdateStatus(nProductsPlaced);
                }
            }

            view.Close();
            return true;
        }

        /// <summary>
        /// Defaults to single-space selection restricted to polygons. It asks the module to edit
        /// the selected room, diffs the result against the original to assign Insert, Update or
        /// Delete, and confirms in the insert view. The operations then run through
        /// ExecutePostRoomOperations under a progress dialog.
        /// </summary>
        public virtual void EditRoom(Version pluginVersion,
            RoomSelectionType selType = RoomSelectionType.SelectSpace,
            double roomHeight = 0.0,
            InsertProductsViewConfig viewConfig = null,
            Func<List<ProductInstance>, object[]> systemsSelectionAllowanceFunc = null,
            bool singleOnly = true,
            SupportedRoomShapes allowedRoomShapes = SupportedRoomShapes.Polygons,
            bool showErrorMessageForDisallowedShapes = false)
        {
            if (SpaceService == null)
            {
                return;
            }

            SpaceProject project = SpaceService.SpaceSelection("Select spaces", singleOnly, selType, roomHeight, allowedRoomShapes, showErrorMessageForDisallowedShapes);
            if (project?.SpaceList == null || project.SpaceList?.Count == 0)
            {
                return;
            }

            List<BelviLixProjectSystem> pipingSystems = null;
            // An allowance function, when given, turns the first selected space's products into
            // the arguments for VentilationSystemsSelection. Without it, pipingSystems stays null
            // and the module receives null.
            if (systemsSelectionAllowanceFunc != null)
            {
                pipingSystems = VentilationSystemsSelection(systemsSelectionAllowanceFunc(project.SpaceList.First().ProductInstances));
            }

            SpaceProject parsedSpaceProject = SpaceConnModule.StartEditRoomOperation(pluginVersion,
                CustomerData.ApplicationName,
                project,
                pipingSystems);

            if (parsedSpaceProject != null)
            {
                // When some products failed, the error view decides: a false return abandons the
                // edit before any device operation runs.
                if (parsedSpaceProject.FailedProducts.Count > 0)
                {
                    if (!SpaceConnModule.ShowErrorViewForFailedProducts(parsedSpaceProject.FailedProducts))
                    {
                        return;
                    }
                }

                // Define operation types for all the products 
                DefineOperationTypeProducts(ref project, ref parsedSpaceProject);

                // Both projects are stored here because ExecutePostRoomOperations and the
                // DuctComponentsToLast comparer read them from the properties.
                SpaceProjectIn = project;
                SpaceProjectReturned = parsedSpaceProject;

                // Make sure the duct components are inserted after the W-models.
                SpaceProjectReturned.SpaceList[0].ProductInstances.Sort(DuctComponentsToLast);

                // A false return means the user did not confirm; up to here only in-memory
                // operation flags have changed.
                if (!SpaceService.ShowInsertProductsView(SpaceProjectReturned, viewConfig, pipingSystems))
                {
                    return;
                }

                // The maximum counts all products, including pre-edit products that
                // DefineOperationTypeProducts appended as Delete.
                int max = 0;

                SpaceProjectReturned.SpaceList.ForEach(space => { max += space.ProductInstances.Count; });

                ProgressbarView view = new ProgressbarView(CustomerData.ApplicationName,
                    Properties.Resources.ProgressbarInfoText,
                    max,
                    ExecutePostRoomOperations);

                view.ShowDialog();
            }
        }

        /// <summary>
        /// Progress callback for EditRoom and ImportProductsToSpaces. It builds one flat list of
        /// spaces, then runs each executable product's operation: Insert places it, Update is
        /// re-checked and either updated in place or replaced, and Delete removes it. It closes the
        /// view and returns true.
        /// </summary>
        public bool ExecutePostRoomOperations(ProgressbarView view)
        {
            int nProductsPlaced = 0;
            bool isRevitLevels = false;
            Spaces spaces = new Spaces();

            // Revit comes with multilevel selection, so check here if levels are available
            if (SpaceProjectReturned.Floors != null &&
                SpaceProjectReturned.Floors.Count > 0)
            {
                // Each floor's spaces take the level the service resolves from the floor Id and
                // are appended in floor order, so index i below runs across floors.
                foreach (var floor in SpaceProjectReturned.Floors)
                {
                    var level = VentilationService.GetLevel(floor.Id);

                    floor.SpaceList.ForEach(space => { space.Level = level; });

                    spaces.AddRange(floor.SpaceList);
                }

                isRevitLevels = true;
            }
            else
            {
                // Without floors, the project's own space list is used, and index i pairs it with
                // SpaceProjectIn.SpaceList for the level copy and the Update branch.
                spaces = SpaceProjectReturned.SpaceList;
            }

            for (int i = 0; i < spaces.Count; i++)
            {
                Space space = spaces[i];

                try
                {
                    // On Revit without floors, each space takes the level of the pre-edit space at
                    // the same index. An index outside that list lands in the catch, which shows a
                    // message and lets processing continue.
                    if (CustomerData.PlatformSettings.IsRevit && !isRevitLevels)
                        space.Level = SpaceProjectIn.SpaceList[i].Level;
                }
                catch (Exception)
                {
                    MessageBox.Show("Could not find the space.");
                }

                // Only products flagged CanExecuteOperation are processed and counted toward the
                // progress bar.
                foreach (ProductInstance product in space.ProductInstances.FindAll(prod => prod.CanExecuteOperation))
                {
                    AirDevice device = SpaceProjectReturned.AirDevices.Find(d => d.ID == product.FamilyId);

                    switch (product.Operation)
                    {
                        case ProductInstance.OperationType.Insert:
                            {
                                if (CustomerData.PlatformSettings.IsAutoCad)
                                {
                                    // On AutoCAD the progress window is hidden before a flow or
                                    // fire damper is placed; this method never shows it again.
                                    if (device.Class == "dFlowDamperType" || device.Class == "dFireDamperType")
                                    {
                                        view.Hide();
                                    }
                                }

                                string autocadResult = SpaceService.PlaceAirDevice(space, device, product, VentilationService);
                                if (autocadResult != null && !String.IsNullOrEmpty(autocadResult))
                                {
                                    AddStatistics(this, Action.InsertNew, device.GetProductCodeAll(), autocadResult, device.StatisticsProductClass(), device.StatisticsCustomClass());
                                }
                                break;
                            }

                        // Update instances are checked again: DefineOperationType may turn them
                        // into Replace when product codes, variants or instance data differ. A
                        // replacement with a non-empty result is recorded in statistics as a new
                        // insert.
                        case ProductInstance.OperationType.Update:
                            {
                                // Get original device type through the variant.
                                ProductInstance origInstance = SpaceProjectIn.SpaceList[i].ProductInstances
                                   .Find(instance => instance.Id == product.Id);

                                AirDevice origDevice = SpaceProjectIn.AirDevices.Find(d => d.ID == origInstance.FamilyId);

                                // See if the update needs replacing of the device.
                                DefineOperationType(origDevice, device, origInstance, product);

                                if (product.Operation == ProductInstance.OperationType.Update)
                                {
                                    // Both instances are cast to AirDeviceInstance for the
                                    // in-place update, which also receives the current space.
                                    SpaceService.UpdateDevice((AirDeviceInstance)origInstance, (AirDeviceInstance)product, device, VentilationService, space);
                                }
                                else
                                {
                                    // Replace the device
                                    string autocadResult = SpaceService.ReplaceDevice(space, origInstance, product, device, VentilationService);
                                    if (autocadResult != null && !String.IsNullOrEmpty(autocadResult))
                                    {
                                        AddStatistics(this, Action.InsertNew, device.GetProductCodeAll(), autocadResult, device.StatisticsProductClass(), device.StatisticsCustomClass());
                                    }
                                }
                                break;
                            }

                        // Delete instances are the pre-edit products that
                        // DefineOperationTypeProducts appended to the post-edit space. A failed
                        // delete shows the product Id and processing continues.
                        case ProductInstance.OperationType.Delete:

                            if (!SpaceService.DeleteDevice(space, product))
                            {
                                System.Windows.MessageBox.Show("Failed to delete device with id: " + product.Id);
                            }

                            break;

                        // NoOperation only shows a message, and the product still advances the
                        // bar.
                        case ProductInstance.OperationType.NoOperation:
                            System.Windows.MessageBox.Show("Operation type could not be detected.");
                            break;
                    }

                    // The counter advances once for every processed product, whatever its
                    // operation.
                    nProductsPlaced++;
                    view.UpdateStatus(nProductsPlaced);
                }
            }

            view.Close();
            return true;
        }

        /// <summary>
        /// Progress callback for UpdateProductsCommand. Each executable returned instance is paired
        /// with the original instance by Id. Update changes the device in place, and Replace swaps
        /// it and logs statistics when the result is non-empty. Any other operation type does
        /// nothing but still advances the bar.
        /// </summary>
        public bool ExecuteUpdateProductOperations(ProgressbarView view)
        {
            int nProductsPlaced = 0;

            foreach (ProductInstance productInstance in ProductSetReturned.ProductInstances.FindAll(prod => prod.CanExecuteOperation))
            {
                AirDevice device = ProductSetReturned.AirDevices.Find(d => d.ID == productInstance.FamilyId);

                AirDeviceInstance instance =
                    (AirDeviceInstance)ProductSetIn.ProductInstances.Find(instanc => instanc.Id == productInstance.Id);

                switch (productInstance.Operation)
                {
                    case ProductInstance.OperationType.Update:
                        {
                            VentilationService.UpdateDevice(instance, (AirDeviceInstance)productInstance, device);
                            break;
                        }

                    case ProductInstance.OperationType.Replace:
                        {
                            // Replace the device
                            string autocadResult = VentilationService.ReplaceDevice(instance, (AirDeviceInstance)productInstance, device);
                            if (autocadResult != null && !String.IsNullOrEmpty(autocadResult))
                            {
                                AddStatistics(this, Action.InsertNew, device.GetProductCodeAll(), autocadResult, device.StatisticsProductClass(), device.StatisticsCustomClass());
                            }
                            break;
                        }
                }

                nProductsPlaced++;
                view.UpdateStatus(nProductsPlaced);
            }

            view.Close();
            return true;
        }

        /// <summary>
        /// Selects one space, allowing areas and showing errors for shapes that are not allowed.
        /// Systems are optionally chosen as in EditRoom, and the project goes to the module's air
        /// distribution view; nothing is written back to the model here.
        /// </summary>
        public virtual void ViewRoomAirDistribution(Version pluginVersion, RoomSelectionType selType, double roomHeight, Func<List<ProductInstance>, object[]> systemsSelectionAllowanceFunc = null)
        {
            // Unlike EditRoom, there is no null check on SpaceService before this call.
            SpaceProject project = SpaceService.SpaceSelection("Select spaces", true, selType, roomHeight, SupportedRoomShapes.Areas, true);
            if (project?.SpaceList == null || project.SpaceList?.Count == 0)
            {
                return;
            }

            List<BelviLixProjectSystem> pipingSystems = null;

            if (systemsSelectionAllowanceFunc != null && project.SpaceList != null && project.SpaceList.Count > 0)
            {
                pipingSystems = VentilationSystemsSelection(systemsSelectionAllowanceFunc(project.SpaceList.First().ProductInstances));
            }

            SpaceConnModule.ViewRoomAirDistribution(pluginVersion, CustomerData.ApplicationName, project, pipingSystems);
        }

        /// <summary>
        /// Uses the same single-space, area-shaped selection as ViewRoomAirDistribution and passes
        /// the project to the module's room view.
        /// </summary>
        public virtual void ViewRoom(Version pluginVersion, RoomSelectionType selType, double roomHeight)
        {
            SpaceProject project = SpaceService.SpaceSelection("Select spaces", true, selType, roomHeight, SupportedRoomShapes.Areas, true);
            if (project?.SpaceList == null || project.SpaceList?.Count == 0)
            {
                return;
            }

            SpaceConnModule.ViewRoom(pluginVersion, CustomerData.ApplicationName, project);
        }

        /// <summary>
        /// Same selection as ViewRoom, but the project goes to the module's room sound view.
        /// </summary>
        public virtual void ViewRoomSound(Version pluginVersion, RoomSelectionType selType, double roomHeight)
        {
            SpaceProject project = SpaceService.SpaceSelection("Select spaces", true, selType, roomHeight, SupportedRoomShapes.Areas, true);

            if (project?.SpaceList == null || project.SpaceList?.Count == 0)
            {
                return;
            }

            SpaceConnModule.ViewRoomSound(pluginVersion, CustomerData.ApplicationName, project);
        }

        /// <summary>
        /// The cancelled and dontShowMessageBox outputs are not consulted, so any null device,
        /// whether cancelled or not, shows the invalid product message.
        /// </summary>
        public virtual void ViewProduct(Version pluginVersion)
        {
            AirDevice device = VentilationService.GetAirDevice(out var cancelled, out var dontShowMessageBox, "Select product");
            if (device != null)
            {
                SpaceConnModule.ViewProduct(pluginVersion, CustomerData.ApplicationName, device);
            }
            else
            {
                MessageBox.Show(Properties.Resources.InvalidProductText, CustomerDataCS.CustomerSpecificData.ApplicationName);
            }
        }

        /// <summary>
        /// Same flow as ViewProduct, but the device goes to the module's product sound view.
        /// </summary>
        public virtual void ViewProductSoundData(Version pluginVersion)
        {
            AirDevice device = VentilationService.GetAirDevice(out var cancelled, out var dontShowMessageBox, "Select product");
            if (device != null)
            {
                SpaceConnModule.ViewProductSound(pluginVersion, CustomerData.ApplicationName, device);
            }
            else
            {
                MessageBox.Show(Properties.Resources.InvalidProductText, CustomerDataCS.CustomerSpecificData.ApplicationName);
            }
        }

        /// <summary>
        /// Runs only when GetSelectionToolCADProjectLink reports an active link. The base
        /// implementation always returns false, so without an override this command shows the
        /// not-linked message. Spaces read from the model get the linked project Id before the
        /// upload dialog shows them.
        /// </summary>
        public virtual void UploadSpaces(Version pluginVersion)
        {
            bool active = GetSelectionToolCADProjectLink(CustomerData.ProjectLinkInfo);

            if (active)
            {
                SpaceProject project = SpaceService.ReadSpacesFromActiveProject();
                project.Id = CustomerData.ProjectLinkInfo.ProjectId;

                var viewModel = new UploadImportSpacesViewModel(project, SpacesViewMode.SpacesViewModeUpload, this);
                var view = new UploadImportSpacesView(viewModel, SpaceConnModule, this,
                    SpacesViewMode.SpacesViewModeUpload, pluginVersion, CustomerData.ProjectLinkInfo.ProjectId);
                view.ShowDialog();
            }
            else
            {
                MessageBox.Show($"Active Revit project not linked to any {CustomerData.WindowTitle} project", CustomerData.ApplicationName);
            }
        }

        /// <summary>
        /// Requires an active link and an existing selection tool project; either failure shows the
        /// same not-linked message. It optionally relinks, loads spaces through the import dialog
        /// and marks every included product for insertion. After confirmation in the old or new
        /// insert view, it places them with ExecutePostRoomOperations.
        /// </summary>
        public virtual void ImportProductsToSpaces(Version pluginVersion, List<BelviLixProjectSystem> ventilationSystems, List<BelviLixProjectSystem> pipingSystems, InsertProductsViewConfig config)
        {
            bool revitProjectActive = GetSelectionToolCADProjectLink(CustomerData.ProjectLinkInfo);
            if (!revitProjectActive)
            {
                MessageBox.Show($"Active Revit project not linked to any {CustomerData.WindowTitle} project", CustomerData.ApplicationName);
            }
            else if (!SpaceConnModule.SelectionToolProjectExists(CustomerData.ProjectLinkInfo.ProjectId))
            {
                MessageBox.Show($"Active Revit project not linked to any {CustomerData.WindowTitle} project", CustomerData.ApplicationName);
            }
            else
            {
                // Import spaces
                if (CustomerData.SelToolProjectCopyingEnabled)
                {
                    // With project copying enabled, the user picks a selection tool project, and a
                    // null link means the import was cancelled. When linking succeeds, the link
                    // stored in the static customer data is replaced.
                    CADSelToolProjectLink link = SpaceConnModule.SelectActiveProject();

                    if (link == null)
                    {
                        // Import cancelled
                        return;
                    }

                    bool ok = LinkSelectionToolProjectToCADProject(link);

                    if (ok)
                    {
                        // Update the global property
                        CustomerDataCS.CustomerSpecificData.ProjectLinkInfo = link;
                    }
                }

                var viewModel = new UploadImportSpacesViewModel(SpacesViewMode.SpacesViewModeImport,
                    SpaceConnModule, this);

                // The view model is checked before any dialog opens: a null project or a false
                // ContinueImport ends the import.
                if (viewModel.Project == null || !viewModel.ContinueImport)
                {
                    return;
                }

                SpacesViewMode mode = SpacesViewMode.SpacesViewModeImport;

                var view = new UploadImportSpacesView(viewModel, SpaceConnModule, this, mode,
                    pluginVersion, CustomerData.ProjectLinkInfo.ProjectId);

                bool? viewResult = view.ShowDialog();

                if (viewResult == true)
                {
                    // Import products
                    SpaceProjectReturned = viewModel.Project;

                    // Only products marked Included are set to Insert and made executable, and
                    // nProducts counts just those to give the progress maximum. Example: a floor
                    // with two spaces holding 2 included and 1 excluded products gives 2.
                    int nProducts = 0;

                    // The imported project is walked through Floors, which
                    // ExecutePostRoomOperations also prefers when the list is non-empty.
                    foreach (var floor in SpaceProjectReturned.Floors)
                    {
                        foreach (Space space in floor.SpaceList)
                        {
                            foreach (var product in space.ProductInstances)
                            {
                                if (product.Included == true)
                                {
                                    product.Operation = ProductInstance.OperationType.Insert;
                                    product.CanExecuteOperation = true;

                                    nProducts++;
                                }
                            }
                        }
                    }

                    bool? result;
                    // The customer setting chooses between the two insert views; both take the
                    // same project, systems and config.
                    if (CustomerData.UseNewInsertProductsView)
                    {
                        InsertProductsViewNew viewNew = new InsertProductsViewNew(
                            new InsertProductsViewModelNew(SpaceProjectReturned, ventilationSystems, pipingSystems, config));

                        result = viewNew.ShowDialog();
                    }
                    else
                    {
                        InsertProductsView viewOld = new InsertProductsView(
                            new InsertProductsViewModel(SpaceProjectReturned, ventilationSystems, pipingSystems, config));

                        result = viewOld.ShowDialog();
                    }

                    if (result == true)
                    {
                        // Place the products
                        ProgressbarView progressView = new ProgressbarView(CustomerData.ApplicationName,
                            Properties.Resources.ProgressbarInfoText,
                            nProducts,
                            ExecutePostRoomOperations);

                        progressView.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Base version always returns false, so ImportProductsToSpaces keeps the existing link
        /// unless a subclass overrides this.
        /// </summary>
        public virtual bool LinkSelectionToolProjectToCADProject(CADSelToolProjectLink projectLinkInfo)
        {
            // Default return
            return false;
        }

        /// <summary>
        /// Base version always returns false, which makes UploadSpaces and ImportProductsToSpaces
        /// report that no project is linked.
        /// </summary>
        public virtual bool GetSelectionToolCADProjectLink(CADSelToolProjectLink projectLinkInfo)
        {
            // Default return
            return false;
        }

        /// <summary>
        /// Copies the elbow duct id from the duct, then reads the ventilation connection ports of
        /// the silencer's geometry model. IsBend is set only when exactly two ports exist; with any
        /// other count it keeps its previous value.
        /// </summary>
        protected void PostProcessSilencer(ref Silencer silencer, DuctData duct)
        {
            if (silencer == null || duct == null)
            {
                return;
            }

            silencer.ElbowDuctUniqueId = duct.ElbowDuctUniqueId;

            var qService = new QmodelService(silencer.GetModelStream(), silencer.GetSelectedVariant().GeometryModelParams);

            List<ConnectionPort> connectionPorts = qService.GetVentilationConnectionPorts();

            if (connectionPorts.Count != 2)
            {
                return;
            }

            // Vector3D.AngleBetween returns degrees, and Math.Round uses round-half-to-even, so
            // 89.5 and 90.5 both become 90. Example: directions (1,0,0) and (0,1,0) give 90 and
            // IsBend is true, while opposite directions give 180 and false.
            var angle = Convert.ToInt64(Math.Round(Vector3D.AngleBetween(connectionPorts[0].Direction, connectionPorts[1].Direction), 0));

            silencer.IsBend = angle == 90;
        }

        /// <summary>
        /// Comparer that sorts dampers (flow or fire) after other products. It returns 0 when both
        /// or neither are dampers, so the ordering is symmetric. It relies on every FamilyId
        /// resolving to a device in SpaceProjectReturned.
        /// </summary>
        private int DuctComponentsToLast(ProductInstance first, ProductInstance second)
        {
            if (first == null || second == null)
            {
                return 0;
            }

            // Both instances are resolved against the returned project's devices, so the comparer
            // only works after SpaceProjectReturned is set.
            var firstModel = SpaceProjectReturned.AirDevices.Find(dev => { return dev.ID == first.FamilyId; });
            var secondModel = SpaceProjectReturned.AirDevices.Find(dev => { return dev.ID == second.FamilyId; });

            bool firstIsDamper = firstModel.Class == "dFlowDamperType" || firstModel.Class == "dFireDamperType";
            bool secondIsDamper = secondModel.Class == "dFlowDamperType" || secondModel.Class == "dFireDamperType";

            // List.Sort is not stable, so products that compare equal may change their relative
            // order.
            if (firstIsDamper == secondIsDamper)
            {
                return 0;
            }

            // Example: a damper compared with a non-damper returns 1, placing the damper later;
            // the reverse pair returns -1.
            return firstIsDamper ? 1 : -1;
        }

        /// <summary>
        /// Pairs pre-edit and post-edit spaces by index. Post products that already existed by Id
        /// become Update and inherit system and user code; the rest become Insert. Pre-edit
        /// products missing from the post space are marked Delete and appended to it, and their
        /// devices are added to the post project, so ExecutePostRoomOperations visits and resolves
        /// them.
        /// </summary>
        private void DefineOperationTypeProducts(ref SpaceProject preSpaceProject, ref SpaceProject postSpaceProject)
        {
            // Define preSpaceProject AND postSpaceProject operation types
            for (int i = 0; i < postSpaceProject.SpaceList.Count; i++)
            {
                var preSpace = preSpaceProject.SpaceList[i];
                var postSpace = postSpaceProject.SpaceList[i];

                foreach (var product in postSpace.ProductInstances)
                {
                    ProductInstance instance = null;
                    // With a null or empty pre-edit list, every post product is marked Insert.
                    if (preSpace.ProductInstances != null && preSpace.ProductInstances.Count > 0)
                    {
                        instance = preSpace.ProductInstances.Find(prod => prod.Id == product.Id);
                    }

                    if (instance != null)
                    {
                        product.Operation = ProductInstance.OperationType.Update;

                        product.SystemId = instance.SystemId;
                        product.UserCode = instance.UserCode;

                        if (product is ClimateBeamInstance climate)
                        {
                            // Systems are copied only for circuits with positive power. On AutoCAD
                            // only the supply systems carry over, and the return systems keep the
                            // values the module returned.
                            if (climate.CoolingPower > 0)
                            {
                                climate.CoolingSystem = ((ClimateBeamInstance)instance).CoolingSystem;

                                if (!CustomerData.PlatformSettings.IsAutoCad)
                                    climate.CoolinRetSystem = ((ClimateBeamInstance)instance).CoolinRetSystem;
                            }

                            if (climate.HeatingPower > 0)
                            {
                                climate.HeatingSystem = ((ClimateBeamInstance)instance).HeatingSystem;

                                if (!CustomerData.PlatformSettings.IsAutoCad)
                                    climate.HeatingRetSystem = ((ClimateBeamInstance)instance).HeatingRetSystem;
                            }
                        }
                    }
                    else
                    {
                        product.Operation = ProductInstance.OperationType.Insert;
                    }
                }

                if (preSpace.ProductInstances != null)
                {
                    foreach (var existingProduct in preSpace.ProductInstances)
                    {
                        if (postSpace.ProductInstances.Find(prod => prod.Id == existingProduct.Id) == null)
                        {
                            existingProduct.Operation = ProductInstance.OperationType.Delete;

                            if (postSpace.ProductInstances == null)
                            {
                                postSpace.ProductInstances = new List<ProductInstance>();
                            }

                            // The pre-edit device is added so the FamilyId lookup in
                            // ExecutePostRoomOperations finds it in the post project.
                            postSpaceProject.AirDevices.Add(preSpaceProject.AirDevices.Find(prod => prod.ID == existingProduct.FamilyId));
                            postSpace.ProductInstances.Add(existingProduct);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the space overload, this one never marks Insert or Delete. Each returned instance
        /// is matched to the original by Id, takes over its system and user code, and
        /// DefineOperationType picks Update or Replace. An unmatched instance only triggers an
        /// error message and keeps its existing operation.
        /// </summary>
        private void DefineOperationTypeProducts(ref ProductSet preSet, ref ProductSet postSet)
        {
            foreach (var product in postSet.ProductInstances)
            {
                ProductInstance instance = null;
                if (preSet.ProductInstances != null && preSet.ProductInstances.Count > 0)
                {
                    instance = preSet.ProductInstances.Find(prod => prod.Id == product.Id);
                }

                if (instance != null)
                {
                    product.SystemId = instance.SystemId;
                    product.UserCode = instance.UserCode;

                    // Original and new devices are resolved from their own sets, because the
                    // family may have changed during editing.
                    AirDevice origDevice = preSet.AirDevices.Find(device => device.ID == instance.FamilyId);
                    AirDevice newDevice = postSet.AirDevices.Find(device => device.ID == product.FamilyId);

                    // See if the update needs replacing of the device.
                    DefineOperationType(origDevice, newDevice, instance, product);
                }
                else
                {
                    MessageBox.Show("Error. Could not find the product to be updated.");
                }
            }
        }

        /// <summary>
        /// The choice is Replace when the two devices' product codes differ or the two variants'
        /// product codes differ. When both codes are equal, the choice is Update only when
        /// newInstance.Compare(origInstance) is true, otherwise Replace.
        /// </summary>
        private void DefineOperationType(AirDevice origDevice, AirDevice postDevice, ProductInstance origInstance, ProductInstance newInstance)
        {
            // With the null-conditionals, one missing device against a present one yields unequal
            // codes and therefore Replace.
            if (origDevice?.GetProductCodeAll() != postDevice?.GetProductCodeAll())
            {
                // Replace product
                newInstance.Operation = ProductInstance.OperationType.Replace;
                return;
            }

            var origVariant = origDevice.Variants.Find(vari => vari.ID == origInstance.VariantId);
            var postVariant = postDevice.Variants.Find(vari => vari.ID == newInstance.VariantId);

            // If neither variant is found, both sides are null and count as equal, which leaves
            // the decision to Compare.
            if (origVariant?.GetProductCodeAll() == postVariant?.GetProductCodeAll())
            {
                // Update compare with original
                newInstance.Operation = newInstance.Compare(origInstance) ?
                    ProductInstance.OperationType.Update : ProductInstance.OperationType.Replace;
            }
            else
            {
                // Replace product
                newInstance.Operation = ProductInstance.OperationType.Replace;
            }
        }
    }

    #endregion Class VentilationApplication
}
