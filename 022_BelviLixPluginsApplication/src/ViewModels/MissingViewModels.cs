// View models of the plug-in screens: the data each window shows and the choices it hands back to the command that opened it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BelviLix.Plugins.Application.Space;
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Pump;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using Welvidor.WPFAPI.ViewModels;

namespace BelviLix.Plugins.Application.ViewModels
{
    public enum ConnectionMode
    {
        Insert,
        Update
    }

    /// <summary>How the user selects rooms, as chosen in the room selection dialog.</summary>
    public enum RoomSelectionType
    {
        Undefined,
        None,
        NotAvailable,
        Cancel,
        SelectSpace,
        PickPoint,
        Rectangular,
        Polygon,
        OpenSelectionTool
    }

    /// <summary>A row of the older insert-products view: one product instance with its systems.</summary>
    public class ProductModel : VMBase
    {
        public static List<ProductModel> AllProductsModels { get; set; }
        public static bool IsAutoCad { get; set; }

        public PlatformSettings Settings { get; set; }
        public AirDevice Product { get; set; }
        public ProductInstance Instance { get; set; }
        public ProductInstance OrigInstance { get; set; }
        public string ProductCode { get; set; }
        public string VariantCode { get; set; }
        public string OrigVariantCode { get; set; }
        public string SpaceName { get; set; }
        public string OperationType { get; set; }
        public bool OperationWanted { get; set; }
        public bool SystemsComboEnabled { get; set; }
        public bool ArrowSymbolButtonEnabled => Product != null && Product.AllowSymbolSelection;
        public string ClassName => Product?.Class;
        public string UserCode => Instance?.UserCode;
        public double Airflow { get; set; }
        public bool IsCoolingDevice => (Instance as ClimateBeamInstance)?.CoolingPower > 0;
        public bool IsHeatingDevice => (Instance as ClimateBeamInstance)?.HeatingPower > 0;

        public List<BelviLixProjectSystem> Systems { get; set; }
        public List<BelviLixProjectSystem> PipingSystems { get; set; }
        public List<BelviLixProjectSystem> DrainageSystems { get; set; }
        public List<BelviLixProjectSystem> PreSelectedSystems { get; set; }
        public BelviLixProjectSystem SelectedSystem { get; set; }
        public BelviLixProjectSystem SelectedHeatingSystem { get; set; }
        public BelviLixProjectSystem SelectedHeatingRetSystem { get; set; }
        public BelviLixProjectSystem SelectedCoolingSystem { get; set; }
        public BelviLixProjectSystem SelectedCoolingRetSystem { get; set; }
        public BelviLixProjectSystem SelectedDrainageSystem { get; set; }
    }

    /// <summary>The insert dialog of a single product: its title and the platform it runs on.</summary>
    public class InsertViewModel : VMBase
    {
        public static bool AutoCadPlatform => BelviLix.Plugins.Models.CustomerData.CustomerSpecificData?.PlatformSettings?.IsAutoCad == true;
        public static bool RevitPlatform => BelviLix.Plugins.Models.CustomerData.CustomerSpecificData?.PlatformSettings?.IsRevit == true;
        public string DialogTitle { get; set; }
    }

    /// <summary>One way of selecting rooms, as listed in the room selection dialog.</summary>
    public class SelectionType
    {
        public SelectionType(string name, RoomSelectionType selType)
        {
            Name = name;
            SelType = selType;
        }

        public string Name { get; }
        public RoomSelectionType SelType { get; set; }
    }

    public class RoomSelectionTypeViewModel : VMBase
    {
        public RoomSelectionTypeViewModel(double roomHeight, bool polygonAreaSupported)
        {
            RoomHeightLevel = roomHeight;
            SelectionTypes.Add(new SelectionType(Properties.Resources.RoomSelTypeSpaceText, RoomSelectionType.SelectSpace));
            SelectionTypes.Add(new SelectionType(Properties.Resources.RoomSelTypeRectText, RoomSelectionType.Rectangular));
            if (polygonAreaSupported)
                SelectionTypes.Add(new SelectionType(Properties.Resources.RoomSelTypeLineText, RoomSelectionType.Polygon));
            SelectedType = SelectionTypes[0];
        }

        public List<SelectionType> SelectionTypes { get; } = new List<SelectionType>();
        public SelectionType SelectedType { get; set; }
        public double RoomHeightLevel { get; set; }
        public bool IsAutoCAD => InsertViewModel.AutoCadPlatform;
    }

    /// <summary>The spaces to upload to, or imported from, the room design tool.</summary>
    public class UploadImportSpacesViewModel : VMBase
    {
        public UploadImportSpacesViewModel(SpaceProject project, SpacesViewMode viewMode, VentilationApplication application)
        {
            Project = project;
            ViewMode = viewMode;
            Application = application;
        }

        /// <summary>Import: the spaces of the design-tool project linked to the drawing, read through the connection module.</summary>
        public UploadImportSpacesViewModel(SpacesViewMode viewMode, SpaceConnectionModule connectionModule, VentilationApplication application)
        {
            ViewMode = viewMode;
            Application = application;
            CADSelToolProjectLink link = connectionModule?.SelectActiveProject();
            ProjectId = link?.ProjectId;
            if (link != null && connectionModule.SelectionToolProjectExists(link.ProjectId))
            {
                Project = connectionModule.StartDesignRoomsOperation(application.GetAssemblyPluginVersion(), BelviLix.Plugins.Models.CustomerData.CustomerSpecificData.ApplicationName, new SpaceProject { Id = link.ProjectId });
                ContinueImport = Project != null;
            }
        }

        public VentilationApplication Application { get; }
        public SpaceProject Project { get; set; }
        public SpacesViewMode ViewMode { get; }
        public string ProjectId { get; set; }
        public bool ContinueImport { get; set; }
        public List<Floor> Floors => Project?.Floors;
    }

    /// <summary>A node of the spaces tree: a floor or a space, with its children.</summary>
    public class TreeViewModel
    {
        public string Name { get; set; }
        public bool IsChecked { get; set; } = true;
        public List<TreeViewModel> Children { get; } = new List<TreeViewModel>();

        /// <summary>The floors with their spaces; without floors, the project's spaces at the top level.</summary>
        public static List<TreeViewModel> SetTree(List<Floor> floors, SpacesViewMode viewMode, SpaceProject project)
        {
            var tree = new List<TreeViewModel>();
            if (floors != null && floors.Count > 0)
            {
                foreach (Floor floor in floors)
                {
                    var node = new TreeViewModel { Name = floor.Id };
                    node.Children.AddRange(floor.SpaceList.Select(space => new TreeViewModel { Name = space.Name }));
                    tree.Add(node);
                }
            }
            else if (project != null)
            {
                tree.AddRange(project.SpaceList.Select(space => new TreeViewModel { Name = space.Name }));
            }
            return tree;
        }
    }

    public class LinkToProjectViewModel : VMBase
    {
        public string ProjectName { get; set; }
        public string Username { get; set; }
        public string SecurePassword { get; set; }
    }

    public class LoginViewModel : VMBase
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>The pipework a pump is selected for, shown before the pump configurator opens.</summary>
    public class PumpPipeworkSelectionViewModel : VMBase
    {
        public PumpPipeworkSelectionViewModel(PumpPipeworkData data)
        {
            Data = data;
        }

        public PumpPipeworkData Data { get; }
    }

    /// <summary>A web application opened for one product (by its user code), with its address and the data posted to it.</summary>
    public class DeviceWebApplicationViewModel : VMBase
    {
        public string Address { get; set; }
        public string LogOutAddress { get; set; }
        public string UserCode { get; set; }
        public Dictionary<string, string> PostValues { get; } = new Dictionary<string, string>();

        /// <summary>The post values as a form-encoded body.</summary>
        public byte[] GetPostData()
        {
            string body = string.Join("&", PostValues.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value ?? string.Empty)));
            return Encoding.UTF8.GetBytes(body);
        }
    }

    /// <summary>The additional parameters of an axial fan variant, as name-value rows.</summary>
    public class AxialFanViewModel : VMBase
    {
        public AxialFanViewModel(AirDeviceVariant fan, BelviLix.Plugins.Models.CustomerData customerData)
        {
            AdditionalParameters = fan?.AdditionalProperties ?? new List<KeyValueItem>();
            CustomerData = customerData;
        }

        public List<KeyValueItem> AdditionalParameters { get; }
        public BelviLix.Plugins.Models.CustomerData CustomerData { get; }
    }

    /// <summary>The default systems chosen for all products of the insert-products view.</summary>
    public class DefaultSystemSelectionViewModel : VMBase
    {
        public DefaultSystemSelectionViewModel(InsertProductsViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public InsertProductsViewModel ViewModel { get; }
        public BelviLixProjectSystem SavedSupplySystemComboSelection { get; set; }
        public BelviLixProjectSystem SavedExtractSystemComboSelection { get; set; }
        public BelviLixProjectSystem SavedHeatingSupplyComboSelection { get; set; }
        public BelviLixProjectSystem SavedHeatingReturnComboSelection { get; set; }
        public BelviLixProjectSystem SavedCoolingSupplyComboSelection { get; set; }
        public BelviLixProjectSystem SavedCoolingReturnComboSelection { get; set; }
    }

    /// <summary>The ventilation and piping systems of a room operation, preselected from the ids last used.</summary>
    public class VentilationSystemsSelectionViewModel : VMBase
    {
        public VentilationSystemsSelectionViewModel(Dictionary<PluginSystemTypes, string> defaultIds, List<BelviLixProjectSystem> systems)
        {
            Systems = systems ?? new List<BelviLixProjectSystem>();
            SupplySystems = Systems.FindAll(sys => sys.SystemTypeID == MagiDefines.EWA_SystemType.SYST_SUPPLY);
            ExtractSystems = Systems.FindAll(sys => sys.SystemTypeID == MagiDefines.EWA_SystemType.SYST_RETURN);
            SupplyPipingSystems = Systems.FindAll(sys => sys.SystemTypeID == MagiDefines.EWA_SystemType.ST_SUPPLY_PIPING);
            ReturnPipingSystems = Systems.FindAll(sys => sys.SystemTypeID == MagiDefines.EWA_SystemType.ST_RETURN_PIPING);
            int IndexOf(List<BelviLixProjectSystem> list, PluginSystemTypes role) =>
                defaultIds != null && defaultIds.TryGetValue(role, out string id) ? Math.Max(0, list.FindIndex(sys => sys.ID == id)) : 0;
            VentilationSupplyIndex = IndexOf(SupplySystems, PluginSystemTypes.SupplyAir);
            VentilationExtractIndex = IndexOf(ExtractSystems, PluginSystemTypes.ExtractAir);
            HeatingSupplyIndex = IndexOf(SupplyPipingSystems, PluginSystemTypes.HeatingSupply);
            HeatingReturnIndex = IndexOf(ReturnPipingSystems, PluginSystemTypes.HeatingReturn);
            CoolingSupplyIndex = IndexOf(SupplyPipingSystems, PluginSystemTypes.CoolingSupply);
            CoolingReturnIndex = IndexOf(ReturnPipingSystems, PluginSystemTypes.CoolingReturn);
        }

        public List<BelviLixProjectSystem> Systems { get; }
        public List<BelviLixProjectSystem> SupplySystems { get; }
        public List<BelviLixProjectSystem> ExtractSystems { get; }
        public List<BelviLixProjectSystem> SupplyPipingSystems { get; }
        public List<BelviLixProjectSystem> ReturnPipingSystems { get; }
        public int VentilationSupplyIndex { get; set; }
        public int VentilationExtractIndex { get; set; }
        public int HeatingSupplyIndex { get; set; }
        public int HeatingReturnIndex { get; set; }
        public int CoolingSupplyIndex { get; set; }
        public int CoolingReturnIndex { get; set; }
        public BelviLixProjectSystem SelectedVentilationSupplySystem { get; set; }
        public BelviLixProjectSystem SelectedVentilationExtractSystem { get; set; }
        public BelviLixProjectSystem SelectedHeatingSupplySystem { get; set; }
        public BelviLixProjectSystem SelectedHeatingReturnSystem { get; set; }
        public BelviLixProjectSystem SelectedCoolingSupplySystem { get; set; }
        public BelviLixProjectSystem SelectedCoolingReturnSystem { get; set; }
        public bool IsAutoCadPlatform => InsertViewModel.AutoCadPlatform;
        public bool IsRevitPlatform => InsertViewModel.RevitPlatform;
    }
}
