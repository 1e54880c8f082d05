/*
 * Runs the ventilation plugin's commands inside the CAD host by subclassing the general
 * ventilation application and wiring in CAD-specific ventilation, space and piping services. Most
 * command overrides first call InitializeApp, which refreshes the platform settings on
 * CustomerData and checks that BelviLix and a project are loaded. When that returns false the
 * command stops, and the user has already seen a message box; otherwise the override hands off to
 * the base implementation. A few overrides change what reaches the base, such as room settings
 * read from drawing records, the systems picked for an insert, or duct data read before a duct fan
 * insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.Application.Views;
using BelviLix.Plugins.CAD.Piping;
using BelviLix.Plugins.CAD.Spaces;
using BelviLix.Plugins.CAD.ACAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Services;

namespace BelviLix.Plugins.CAD.Ventilation
{
    public class VentilationCADApplication : VentilationApplication
    {
        public VentilationCADApplication(string pluginName) : base(pluginName)
        {
            VentilationService = new VentilationCADService();
            // The space service gets the same ventilation service instance created just above, so
            // the cast always succeeds; moving this line before that assignment would cast
            // whatever VentilationService held before.
            SpaceService = new SpaceCADService((VentilationCADService)VentilationService);
            PipingService = new PipingCADService();
        }

        public override void CommandInsert(Version pluginVersion, bool showInsertView = false, InsertProductsViewConfig viewConfig = null, int operation = 0)
        {
            // InitializeApp also reloads CustomerData.PlatformSettings, so base code reads
            // settings fetched just before the command starts.
            if (!InitializeApp())
            {
                return;
            }

            base.CommandInsert(pluginVersion, showInsertView, viewConfig, operation);
        }

        public override void CommandInsert(Version pluginVersion, InsertMode insertMode, InsertProductsViewConfig viewConfig = null, int operation = 0)
        {
            if (!InitializeApp())
            {
                return;
            }

            base.CommandInsert(pluginVersion, insertMode, viewConfig, operation);
        }

        public override void CommandInsertDuctAccessory(Version pluginVersion, InsertProductsViewConfig viewConfig = null, string productClass = "dSilencerType")
        {
            if (!InitializeApp())
            {
                return;
            }

            base.CommandInsertDuctAccessory(pluginVersion, viewConfig, productClass);
        }

        public override void EditRoom(Version pluginVersion, RoomSelectionType selType = RoomSelectionType.NotAvailable, double roomHeight = 0,
            InsertProductsViewConfig viewConfig = null, Func<List<ProductInstance>, object[]> systemsSelectionAllowanceFunc = null, bool singleOnly = true,
            SupportedRoomShapes allowedRoomShapes = SupportedRoomShapes.Rectangle, bool showErrorMessageForDisallowedShapes = false)
        {
            if (!InitializeApp())
            {
                return;
            }

            // The caller's showErrorMessageForDisallowedShapes is not forwarded; false is passed
            // to the base in every case.
            base.EditRoom(pluginVersion, selType, roomHeight, viewConfig, systemsSelectionAllowanceFunc, singleOnly, allowedRoomShapes, false);
        }

        public override void ViewRoomAirDistribution(Version pluginVersion, RoomSelectionType selType, double roomHeight, Func<List<ProductInstance>, object[]> systemsSelectionAllowanceFunc = null)
        {
            if (!InitializeApp())
            {
                return;
            }

            base.ViewRoomAirDistribution(pluginVersion, selType, roomHeight, systemsSelectionAllowanceFunc);
        }

        public override void ViewRoom(Version pluginVersion, RoomSelectionType selType, double roomHeight)
        {
            if (!InitializeApp())
            {
                return;
            }

            base.ViewRoom(pluginVersion, selType, roomHeight);
        }

        public override void ViewRoomSound(Version pluginVersion, RoomSelectionType selType, double roomHeight)
        {
            if (!InitializeApp())
            {
                return;
            }

            base.ViewRoomSound(pluginVersion, selType, roomHeight);
        }

        public override void ViewProduct(Version pluginVersion)
        {
            if (!InitializeApp())
            {
                return;
            }
            base.ViewProduct(pluginVersion);
        }

        /// <summary>
        /// Reads one XML-serialized RoomSettings record per object id, stored under the variable
        /// name plus "_roomSettings", and lets Validate combine the list into one result. For two
        /// ids the base receives two deserialized objects in idList order.
        /// </summary>
        public override RoomSettings GetRoomSettings(List<string> idList)
        {
            try
            {
                List<RoomSettings> roomSettings = new List<RoomSettings>();
                foreach (var id in idList)
                {
                    var data = XDataUtils.GetXrecord(id, CustomerData.XRecordApplicationName, CustomerData.XRecordVariableName + "_roomSettings");
                    roomSettings.Add(XmlSerializeUtils.DeserializeObject<RoomSettings>(data, null));
                }
                return new RoomSettings().Validate(roomSettings);
            }
            catch
            {
                return null;
            }
        }


        public override List<BelviLixProjectSystem> VentilationSystemsSelection(object[] values)
        {
            // Expects values[0] to be a boolean and values[1] a system-type-to-id map; a
            // non-boolean first element throws an invalid cast here, and a map of any other type
            // becomes null.
            bool showInsertView = (bool)values[0];
            Dictionary < PluginSystemTypes, string > defaultIds = values[1] as Dictionary<PluginSystemTypes, string>;
            var galsaRenSystems = new List<BelviLixProjectSystem>();
            var comUtils = MagiComUtils.GetMagiComUtilsInstance();
            var systemsList = new List<BelviLixProjectSystem>();
            // The candidate list holds ventilation systems followed by piping heating and cooling
            // systems, so both the dialog and the default-id lookup search across all of them.
            systemsList.AddRange(CADSystemsService.GetVentilationSystems());
            systemsList.AddRange(CADSystemsService.GetPipingHeatingAndCoolingSystems());
            if (showInsertView)
            {
                var vm = new VentilationSystemsSelectionViewModel(defaultIds, systemsList);
                var systemWindow = new VentilationSystemsSelectionView(vm);
                var dialogResult = systemWindow.ShowDialog();
                // ShowDialog returns a nullable bool, so only an explicit false cancels; a null
                // result continues as if confirmed.
                if (dialogResult == false)
                {
                    return null;
                }

                // The role is written onto the selected system objects themselves, and the
                // returned list is always ordered supply air, extract air, heating, cooling.
                vm.SelectedCoolingSupplySystem.PluginSystemType = PluginSystemTypes.CoolingSupply;
                vm.SelectedHeatingSupplySystem.PluginSystemType = PluginSystemTypes.HeatingSupply;
                vm.SelectedVentilationSupplySystem.PluginSystemType = PluginSystemTypes.SupplyAir;
                vm.SelectedVentilationExtractSystem.PluginSystemType = PluginSystemTypes.ExtractAir;
                galsaRenSystems = new List<BelviLixProjectSystem>() { vm.SelectedVentilationSupplySystem, vm.SelectedVentilationExtractSystem, vm.SelectedHeatingSupplySystem, vm.SelectedCoolingSupplySystem };
            }
            else if (defaultIds != null)
            {
                foreach (var system in systemsList)
                {
                    // Adds the system once per map entry whose value equals its ID. If SupplyAir
                    // and ExtractAir both map to "A", system "A" appears twice. The result follows
                    // systemsList order, not map order, and ids that match no system are dropped
                    // without notice.
                    galsaRenSystems.AddRange(defaultIds.Where(defaultId => system.ID.Equals(defaultId.Value)).Select(defaultId => system));
                }
            }
            // Without the dialog and with no default map, this is an empty list rather than null.
            return galsaRenSystems;
        }

        public override void CommandInsertFanCoil(InsertMode insertMode, bool userPipeSelection = true, PlatformSettings platformSettings = null, InsertProductsViewConfig viewConfig = null)
        {
            if (!InitializeApp())
            {
                return;
            }

            base.CommandInsertFanCoil(insertMode, userPipeSelection, platformSettings, viewConfig);
        }

        public override void CommandViewFanCoil(string userPrompt)
        {
            if (!InitializeApp())
            {
                return;
            }

            base.CommandViewFanCoil(userPrompt);
        }

        public override void CommandInsertDuctFan(string pluginPlatform, Version pluginVersion, InsertProductsViewConfig viewConfig, bool bendIsAllowed = true)
        {
            if (!InitializeApp())
            {
                return;
            }

            FanDuctData ductData = new FanDuctData();
            // Duct data is read only when that BelviLix version check passes; otherwise an empty
            // FanDuctData goes to the base insert.
            if (MagiComUtils.GetMagiComUtilsInstance().IsBelviLixLoaded(20220000))
            {
                // The prefix is the application name followed by a colon. A null result ends the
                // command before anything is inserted.
                ductData = VentilationService.ReadFanDuctData(CustomerData.ApplicationName + ":", bendIsAllowed);
                if (ductData is null)
                {
                    return;
                }
            }

            // Calls InsertDuctFan rather than CommandInsertDuctFan on the base, so this override's
            // InitializeApp check is not repeated.
            base.InsertDuctFan(pluginPlatform, pluginVersion, viewConfig, ductData, bendIsAllowed);
        }

        public override void CommandInsertRoofHoodPackage(Version pluginVersion, List<BelviLixProjectSystem> systems = null)
        {
            if (!InitializeApp())
            {
                return;
            }

            // The systems argument is ignored, and the base always receives the ventilation
            // systems read from the CAD drawing.
            base.CommandInsertRoofHoodPackage(pluginVersion, CADSystemsService.GetVentilationSystems());
        }

        public override void CommandInsertSilencer(Version pluginVersion)
        {
            if (!InitializeApp())
            {
                return;
            }

            base.CommandInsertSilencer(pluginVersion);
        }

        /// <summary>
        /// Returns true only when the check is skipped or BelviLix and a project are loaded. Any
        /// other case, including exceptions from reading settings, shows a message box and returns
        /// false.
        /// </summary>
        protected bool InitializeApp(bool checkBelviLix = true)
        {
            try
            {
                // With no CustomerData the settings read is skipped, yet the host check below
                // still runs.
                if (CustomerData != null)
                {
                    CustomerData.PlatformSettings = MagiComUtils.GetMagiComUtilsInstance().ReadPlatformSettings();
                }
                // Passing false skips only the host check; the platform settings are still
                // refreshed above.
                if (!checkBelviLix || MagiComUtils.GetMagiComUtilsInstance().IsBelviLixAndProjectLoaded(20220000, true))
                {
                    return true;
                }
                else
                {
                    // Throwing here sends this case through the same catch as a failed settings
                    // read, so both show one message box and return false.
                    throw new Exception("Correct BelviLix version and open project is required for this operation. Two latest BelviLix versions supported.");
                }
            }
            catch (Exception e)
            {
                // The box title is null when CustomerData is null, and the message is the
                // exception text.
                MessageBox.Show(e.Message, CustomerData?.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return false;
        }
    }
}
