/*
 * Builds the rows and column settings for a product table used when products are inserted, placed
 * into spaces, or updated. Each of the three constructors fills ProductModels from its own input
 * and sets the ViewConfig that the width properties read. Products, Spaces, ViewConfig and
 * PipingSystems are read by the fill and visibility helpers, so the constructors must assign them
 * before those helpers run. ProductModel keeps static state, AllProductsModels and IsAutoCad, that
 * outlives any one view model and is cleared or overwritten while rows are built.
 * SetSelectedDefaultValuesToProducts can then push chosen default systems onto matching rows.
 */
using BelviLix.Plugins.Application.Properties;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Extensions;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using System;
using System.Collections.Generic;
using System.Linq;
using static BelviLix.Plugins.Models.Extensions.DbCommonExtensions;

namespace BelviLix.Plugins.Application.ViewModels
{
    /// <summary>
    /// Holds one ProductModel per table row plus the flags and widths a view binds to; a width
    /// property that returns 0 hides its column.
    /// </summary>
    public class InsertProductsViewModel
    {
        /// <summary>
        /// Rows bound to the table; the space branch of FillProductModels also assigns this list to
        /// the static ProductModel.AllProductsModels.
        /// </summary>
        public List<ProductModel> ProductModels { get; set; } = new List<ProductModel>();
        /// <summary>
        /// The unit in parentheses is swapped by SetViewColumnTitlesAndUnits when settings name
        /// another air flow unit, so this text must keep containing DefaultAirflowUnit.
        /// </summary>
        public string AirflowTitle { get; set; } = $"{Resources.AirflowText} (l/s)";
        public const int STANDARD_COLUMN_WIDTH = 110;
        public const int STANDARD_SYSTEM_COLUMN_WIDTH = 160;
        public const int SYMBOL_COLUMN_WIDTH = 115;
        public const int OPERATION_COLUMN_WIDTH = 95;
        public const int SPACE_COLUMN_WIDTH = 125;
        public const int ORIG_VARIANT_COLUMN_WIDTH = 150;
        public const int MARK_COLUMN_WIDTH = 60;
        public const int SYSTEM_SELECTION_COLUMN_WIDTH = 140;
        public const int VARIANT_COLUMN_WIDTH = 170;
        /// <summary>
        /// Used instead of VARIANT_COLUMN_WIDTH when the system and symbol columns are both hidden
        /// and no fan coil is present; see VariantColumnWidth.
        /// </summary>
        public const int VARIANT_COLUMN_WIDER_WIDTH = 450;
        private const string DefaultAirflowUnit = "l/s";

        /// <summary>
        /// Constructor for insert command
        /// </summary>
        /// <param name="products">Products user selected from catalog</param>
        /// <param name="ventilationSystems">All the ventilation systems in this project</param>
        /// <param name="isAutoCad">Flag to show user code column</param>
        /// <param name="config">Config for ui controls</param>
        public InsertProductsViewModel(List<AirDevice> products, List<BelviLixProjectSystem> ventilationSystems, List<BelviLixProjectSystem> pipingSystems, bool isAutoCad = true, List<BelviLixProjectSystem> selectedSystems = null, PlatformSettings settings = null, InsertProductsViewConfig config = null, List<BelviLixProjectSystem> drainageSystems = null)
        {
            // The static shared list is emptied first so rows from an earlier table are not kept.
            ProductModel.AllProductsModels?.Clear();
            Products = products;
            IsAutoCad = isAutoCad;
            // Runs before ViewConfig is assigned below; with Spaces null the product-list branch
            // is taken, which touches ViewConfig only by replacing it with GetDefaultConfig for
            // each fan coil.
            FillProductModels(ventilationSystems, pipingSystems, selectedSystems, drainageSystems);
            VisibilityRoomColumns = false;
            SetViewColumnTitlesAndUnits(settings);
            VentilationSystems = ventilationSystems;
            PipingSystems = pipingSystems;
            DrainageSystems = drainageSystems;
            SetHeatingAndCoolingSystemsColumnsVisibility();
            SetDrainageSystemColumnVisibility();
            // A config passed in always wins; without one, a config already built for a fan coil
            // during filling is kept, and only when none exists is the default built. For example,
            // with no config and a fan coil whose air flow is 0, the filled config with the
            // airflow column hidden survives.
            if (config == null && ViewConfig == null)
            {
                ViewConfig = GetDefaultConfig();
            }
            else if (config != null)
            {
                ViewConfig = config;
            }
        }

        /// <summary>
        /// Constructor for place products command
        /// </summary>
        /// <param name="spaceProject">Products user placed from catalog</param>
        /// <param name="ventilationSystems">All the ventilation systems in this project</param>
        /// <param name="config">config for ui controls</param>
        public InsertProductsViewModel(SpaceProject spaceProject, List<BelviLixProjectSystem> ventilationSystems, List<BelviLixProjectSystem> pipingSystems = null, InsertProductsViewConfig config = null, List<BelviLixProjectSystem> selectedSystems = null, PlatformSettings settings = null, bool isAcad = false)
        {
            IsAutoCad = isAcad;

            // Spaces from every floor are merged into one collection when the project has floors;
            // otherwise the project's own space list is used.
            if (spaceProject.Floors != null && spaceProject.Floors?.Count > 0 )
            {
                Spaces spaces = new Spaces();
                foreach (Floor floor in spaceProject.Floors)
                {
                    spaces.AddRange(floor.SpaceList);
                }

                Spaces = spaces;
            } else
            {                
                // Only this branch clears the static shared row list in this constructor.
                ProductModel.AllProductsModels?.Clear();
                Spaces = spaceProject.SpaceList;
            }
            
            // Each placed instance is later matched against these air devices by family ID and
            // variant ID.
            Products = spaceProject.AirDevices;
                        
            // ViewConfig must be set before filling, because the space branch of FillProductModels
            // reads ShowProductsToDelete from it.
            SetViewConfiguration(config);
            FillProductModels(ventilationSystems, pipingSystems, selectedSystems);

            SetViewColumnTitlesAndUnits(settings);
                        
            // Set after filling, whereas the insert constructor sets it to false.
            VisibilityRoomColumns = true;
            VisibilitySpaceColumn = ViewConfig.ShowSpaceColumn;
            VentilationSystems = ventilationSystems;
            PipingSystems = pipingSystems;
            SetHeatingAndCoolingSystemsColumnsVisibility();
        }

        /// <summary>
        /// Constructor for Update Products
        /// </summary>
        /// <param name="preProductSet">List of products that are in the current project</param>
        /// <param name="postProductSet">List of products that user selected</param>
        /// <param name="ventilationSystems">For some reason dialog also want to know the systems</param>
        /// <param name="pipingSystems">piping systems for silencertype</param>
        /// <param name="config">specific config for needed for update</param>
        /// <param name="settings">Settings for units</param>
        public InsertProductsViewModel(ProductSet preProductSet, ProductSet postProductSet, List<BelviLixProjectSystem> ventilationSystems, List<BelviLixProjectSystem> pipingSystems = null, InsertProductsViewConfig config = null, PlatformSettings settings = null)
        {
            // Config is set first because the next line reads ShowSpaceColumn from it.
            ProductModel.AllProductsModels?.Clear();
            SetViewConfiguration(config);
            VisibilitySpaceColumn = ViewConfig.ShowSpaceColumn;

            Products = postProductSet.AirDevices;
            // Rows are built from the post-update instances, each matched to its pre-update
            // instance for the original variant column.
            FillProductModelsForUpdateCommand(preProductSet, postProductSet, ventilationSystems);
            VentilationSystems = ventilationSystems;
            PipingSystems = pipingSystems;
        }

        public List<BelviLixProjectSystem> VentilationSystems { get; set; }
        public List<BelviLixProjectSystem> PipingSystems { get; set; }
        public List<BelviLixProjectSystem> DrainageSystems { get; set; }
        /// <summary>
        /// These six saved selections are filled by SetSelectedDefaultValuesToProducts and stay
        /// null until a non-null default of that kind is applied.
        /// </summary>
        public BelviLixProjectSystem SavedDefaultSupplySystemComboSelection { get; set; }
        public BelviLixProjectSystem SavedDefaultExtractSystemComboSelection { get; set; }
        public BelviLixProjectSystem SavedDefaultCoolingSystemSupplyComboSelection { get; set; }
        public BelviLixProjectSystem SavedDefaultCoolingSystemReturnComboSelection { get; set; }
        public BelviLixProjectSystem SavedDefaultHeatingSystemSupplyComboSelection { get; set; }
        public BelviLixProjectSystem SavedDefaultHeatingSystemReturnComboSelection { get; set; }
        public List<AirDevice> Products { get; set; }
        public Spaces Spaces { get; set; }
        public bool VisibilityRoomColumns { get; set; }
        public bool VisibilitySpaceColumn { get; set; }
        public bool VisibilityHeatingSupplySystemColumn { get; set; }
        public bool VisibilityCoolingSupplySystemColumn { get; set; }
        public bool VisibilityHeatingPowerColumn { get; set; }
        public bool VisibilityCoolingPowerColumn { get; set; }
        public bool VisibilityHeatingReturnSystemColumn { get; set; }
        public bool VisibilityCoolingReturnSystemColumn { get; set; }
        public bool VisibilityDrainageSystemColumn { get; set; }
        public bool IsAutoCad { get; set; }        
        public InsertProductsViewConfig ViewConfig { get; set; }        

        /// <summary>
        /// Each width property returns its constant when its column is shown and 0 otherwise, so
        /// the view hides a column by giving it no width; ViewConfig must be non-null when these
        /// are read.
        /// </summary>
        public int SymbolColumnWidth => ViewConfig.ShowSymbolSelection ? SYMBOL_COLUMN_WIDTH : 0;
        public int AirflowArrowColumnWidth => ViewConfig.ShowAirflowArrowSelection ? SYMBOL_COLUMN_WIDTH : 0;
        public int OperationColumnWidth => ViewConfig.ShowOperationColumn ? OPERATION_COLUMN_WIDTH : 0;
        public int SpaceColumnWidth => VisibilitySpaceColumn ? SPACE_COLUMN_WIDTH : 0;
        public int OrigVariantColumnWidth => ViewConfig.ShowUpdateProductColumns ? ORIG_VARIANT_COLUMN_WIDTH : 0;
        public int MarkColumnWidth => ViewConfig.ShowUpdateProductColumns ? MARK_COLUMN_WIDTH : 0;
        public int SystemColumnWidth => ViewConfig.ShowSystemSelectionColumn ? SYSTEM_SELECTION_COLUMN_WIDTH : 0;
        /// <summary>
        /// Example: with system and symbol columns hidden and no fan coil the variant column gets
        /// 450; turning on either column or adding a fan coil drops it to 170. Products must not be
        /// null here.
        /// </summary>
        public int VariantColumnWidth => !ViewConfig.ShowSystemSelectionColumn && !ViewConfig.ShowSymbolSelection
                            && !Products.Exists(prod => prod is FanCoil) ? VARIANT_COLUMN_WIDER_WIDTH : VARIANT_COLUMN_WIDTH;

        /// <summary>
        /// Set user selected systems to be used as default values for products
        /// </summary>
        /// <param name="defaultSystemSelectionViewModel">Ui controls that call for this method</param>
        public void SetSelectedDefaultValuesToProducts(
            DefaultSystemSelectionViewModel defaultSystemSelectionViewModel)
        {
            // All six blocks follow one rule: a null selection in the dialog leaves the rows and
            // the saved value untouched, while a non-null one is written to matching rows and
            // remembered.
            if (defaultSystemSelectionViewModel.SavedSupplySystemComboSelection != null)
            {
                // Supply defaults go to both supply devices and cooling beams, while extract
                // defaults below go only to "dExtractType" rows.
                ProductModels.FindAll(product => product.ClassName == "dSupplyType" || product.ClassName == "CoolingBeamType")
                    .ForEach(p => p.SelectedSystem = defaultSystemSelectionViewModel.SavedSupplySystemComboSelection);

                SavedDefaultSupplySystemComboSelection = defaultSystemSelectionViewModel.SavedSupplySystemComboSelection;
            }

            if (defaultSystemSelectionViewModel.SavedExtractSystemComboSelection != null)
            {
                ProductModels.FindAll(product => product.ClassName == "dExtractType")
                    .ForEach(p => p.SelectedSystem = defaultSystemSelectionViewModel.SavedExtractSystemComboSelection);

                SavedDefaultExtractSystemComboSelection = defaultSystemSelectionViewModel.SavedExtractSystemComboSelection;
            }

            if (defaultSystemSelectionViewModel.SavedCoolingSupplyComboSelection != null)
            {
                // Only cooling beams whose current cooling system already has one of the two
                // listed pipe types are changed; a row with no cooling system selected is skipped,
                // since the null-conditional comparison is false. The heating and return blocks
                // below follow the same pattern with their own pipe types.
                ProductModels.FindAll(product => product.ClassName == "CoolingBeamType" && (product.SelectedCoolingSystem?.PipeSystemType == Utils.PipeSystemType.PipingCWS
                                             || product.SelectedCoolingSystem?.PipeSystemType == Utils.PipeSystemType.PipingColdWater))
                    .ForEach(p => p.SelectedCoolingSystem = defaultSystemSelectionViewModel.SavedCoolingSupplyComboSelection);

                SavedDefaultCoolingSystemSupplyComboSelection = defaultSystemSelectionViewModel.SavedCoolingSupplyComboSelection;
            }

            if (defaultSystemSelectionViewModel.SavedCoolingReturnComboSelection != null)
            {
                ProductModels.FindAll(product => product.ClassName == "CoolingBeamType" && (product.SelectedCoolingRetSystem?.PipeSystemType == Utils.PipeSystemType.PipingCWS
                                             || product.SelectedCoolingRetSystem?.PipeSystemType == Utils.PipeSystemType.ColdWaterReturn))
                    .ForEach(p => p.SelectedCoolingRetSystem = defaultSystemSelectionViewModel.SavedCoolingReturnComboSelection);

                SavedDefaultCoolingSystemReturnComboSelection = defaultSystemSelectionViewModel.SavedCoolingReturnComboSelection;
            }

            if (defaultSystemSelectionViewModel.SavedHeatingSupplyComboSelection != null)
            {
                ProductModels.FindAll(product => product.ClassName == "CoolingBeamType" && (product.SelectedHeatingSystem?.PipeSystemType == Utils.PipeSystemType.PipingHWS
                                             || product.SelectedHeatingSystem?.PipeSystemType == Utils.PipeSystemType.PipingHotWater))
                    .ForEach(p => p.SelectedHeatingSystem = defaultSystemSelectionViewModel.SavedHeatingSupplyComboSelection);

                SavedDefaultHeatingSystemSupplyComboSelection = defaultSystemSelectionViewModel.SavedHeatingSupplyComboSelection;
            }

            if (defaultSystemSelectionViewModel.SavedHeatingReturnComboSelection != null)
            {
                ProductModels.FindAll(product => product.ClassName == "CoolingBeamType" && (product.SelectedHeatingRetSystem?.PipeSystemType == Utils.PipeSystemType.PipingHWS
                                             || product.SelectedHeatingRetSystem?.PipeSystemType == Utils.PipeSystemType.HotWaterReturn))
                    .ForEach(p => p.SelectedHeatingRetSystem = defaultSystemSelectionViewModel.SavedHeatingReturnComboSelection);

                SavedDefaultHeatingSystemReturnComboSelection = defaultSystemSelectionViewModel.SavedHeatingReturnComboSelection;
            }
        }

        /// <summary>
        /// Config for ui controls
        /// </summary>
        private InsertProductsViewConfig GetDefaultConfig()
        {
            // The system column is shown by default; when the list holds a fan coil, the first
            // product in the list is checked, and only if its selected variant is a FanCoilVariant
            // does its fresh-air feature set the flag.
            var showSystemSelection = true;
            if (Products.Exists(prod => prod is FanCoil))
            {
                if(Products.First().GetSelectedVariant() is FanCoilVariant variant)
                {
                    showSystemSelection = variant.HasFreshAirFeature();
                }                
            }             
            // The user code column follows IsAutoCad, so IsAutoCad must be assigned before this
            // runs.
            return new InsertProductsViewConfig
            {
                ShowUserCodeColumn = IsAutoCad,
                ShowOperationColumn = false,
                ShowProductsToDelete = false,
                ShowSymbolSelection = false,
                ShowSystemSelectionColumn = showSystemSelection,
                ShowAirflowColumn = true
            };
        }

        /// <summary>
        /// Set visibility for cooling and heating switching boxes
        /// </summary>
        private void SetHeatingAndCoolingSystemsColumnsVisibility()
        {
            // Flags are only ever set to true here, so columns start hidden and a climate beam
            // turns on both the cooling and heating supply and power columns.
            if (Products.Exists(prod => prod is ClimateBeam))
            {
                VisibilityCoolingSupplySystemColumn = VisibilityCoolingPowerColumn = true;
                VisibilityHeatingSupplySystemColumn = VisibilityHeatingPowerColumn = true;
            }
            if (Products.Exists(prod => prod is FanCoil))
            {
                // Visibility follows the first fan coil's variant. Flags that a climate beam
                // already set are never turned back off here.
                if (Products.First(prod => prod is FanCoil).GetSelectedVariant() is FanCoilVariant variant)
                {
                    if (variant.HasCoolingFeature())
                    {
                        VisibilityCoolingSupplySystemColumn = VisibilityCoolingPowerColumn = true;
                    }                        
                    if (variant.HasHeatingFeature())
                    {
                        VisibilityHeatingSupplySystemColumn = VisibilityHeatingPowerColumn = true;
                    }                    
                }                    
            }

            // Return system columns copy the supply column flags only when a piping system of type
            // _PI_CWSLIAN exists; otherwise they keep their previous value. PipingSystems must be
            // assigned before this method is called.
            if (PipingSystems != null && PipingSystems.Exists(sys => sys.SystemTypeID == MagiDefines.EWA_SystemType._PI_CWSLIAN))
            {                
                VisibilityHeatingReturnSystemColumn = VisibilityHeatingSupplySystemColumn;
                VisibilityCoolingReturnSystemColumn = VisibilityCoolingSupplySystemColumn;
            }
        }

        /// <summary>
        /// Set visibility for drainage system column
        /// </summary>
        private void SetDrainageSystemColumnVisibility()
        {
            // The drainage column is shown only when the first fan coil's variant is a
            // FanCoilVariant with a cooling feature; every other case ends at the false assignment
            // below.
            if (Products.Exists(prod => prod is FanCoil))
            {
                if (Products.First(prod => prod is FanCoil).GetSelectedVariant() is FanCoilVariant variant)
                {
                    VisibilityDrainageSystemColumn = variant.HasCoolingFeature();
                    return;
                }
            }
            VisibilityDrainageSystemColumn = false;
        }

        private void SetViewConfiguration(InsertProductsViewConfig config)
        {
            // Without a config, the table shows the operation column and deleted products and
            // hides the user code column; other flags keep their defaults.
            ViewConfig = config != null ? config : new InsertProductsViewConfig
            {
                ShowUserCodeColumn = false,
                ShowOperationColumn = true,
                ShowProductsToDelete = true
            };
        }

        private void SetViewColumnTitlesAndUnits(PlatformSettings settings)
        {
            // Nothing changes when settings are absent, the unit is empty, or it already equals
            // "l/s".
            if(settings != null && !string.IsNullOrEmpty(settings.AirFlowUnit.Value) && settings.AirFlowUnit.Value != DefaultAirflowUnit)
            {
                // Replace changes every "l/s" in the title; for example, with unit "m3/h" the
                // suffix becomes "(m3/h)".
                AirflowTitle = AirflowTitle.Replace(DefaultAirflowUnit, settings.AirFlowUnit.Value);                
                // Rows receive the settings only here, so this must run after the rows are filled,
                // as both callers do.
                ProductModels.ForEach(model => model.Settings = settings);
            }
        }

        /// <summary>
        /// Fill products model according to incoming lists.
        /// </summary>
        private void FillProductModels(List<BelviLixProjectSystem> systems, List<BelviLixProjectSystem> pipingSystems, List<BelviLixProjectSystem> selectedSystems,
                                       List<BelviLixProjectSystem> drainageSystems = null)
        {
            // The static flag is set from IsAutoCad when this runs. In the insert constructor that
            // happens after IsAutoCad is assigned.
            ProductModel.IsAutoCad = IsAutoCad;

            // With spaces present, rows come from the product instances placed in them; otherwise
            // one row is made per product in Products.
            if (Spaces?.Count > 0)
            {
                if (Products?.Count > 0)
                {
                    // Instances from all spaces are walked as one sequence, in space order.
                    foreach (var instance in Spaces.SelectMany(space => space.ProductInstances))
                    {
                        // Deleted instances are left out of the table when the config hides them,
                        // but are still marked as able to run their operation.
                        if (!ViewConfig.ShowProductsToDelete && instance.Operation == ProductInstance.OperationType.OPERATION_DELETE)
                        {
                            instance.CanExecuteOperation = true;
                            continue;
                        }

                        var prodModel = new ProductModel();
                        // A product matches when its ID equals the instance's family ID and it has
                        // a variant with the instance's variant ID.
                        var product = Products.Find(p => p.ID.Equals(instance.FamilyId) && p.Variants.Any(v => v.ID == instance.VariantId));
                        // An unmatched instance still gets a row carrying only the text "Product
                        // does not exist.", and it is added regardless of the Included check
                        // below.
                        if (product == null)
                        {
                            prodModel.ProductCode = $"Product does not exist.";
                            ProductModels.Add(prodModel);
                            continue;
                        }

                        prodModel.Instance = instance;
                        prodModel.Product = product;
                        prodModel.ProductCode = product.GetProductCodeAll();
                        prodModel.VariantCode = product.GetVariantById(instance.VariantId)?.GetProductCodeAll();
                        prodModel.SpaceName = GetSpaceName(instance);
                        prodModel.Systems = systems;
                        prodModel.PreSelectedSystems = selectedSystems;
                        if (pipingSystems != null)
                        {
                            prodModel.PipingSystems = pipingSystems;
                        }

                        // Silencers, fire dampers, flow dampers and fans serving one system get no
                        // system choice; any other product gets it only when it has dimension
                        // data.
                        if (product.IsSilencerType() || product.IsFireDamperType() || product.IsFlowDamperType() || (product.IsFanType() && product.IsFanForOneSystem()))
                        {
                            prodModel.SystemsComboEnabled = false;                            
                        } else
                        {
                            prodModel.SystemsComboEnabled = product.AirDeviceDimData != null;
                        }

                        // Operations other than these three leave OperationType unset.
                        switch (instance.Operation)
                        {
                            case ProductInstance.OperationType.OPERATION_INSERT:
                                prodModel.OperationType = Resources.InsertText;
                                break;
                            case ProductInstance.OperationType.OPERATION_UPDATE:
                                prodModel.OperationType = Resources.UpdateText;
                                break;
                            case ProductInstance.OperationType.OPERATION_DELETE:
                                prodModel.OperationType = Resources.DeleteText;
                                break;
                        }

                        // Matched instances appear in the table only when Included is true.
                        if (prodModel.Instance.Included == true)
                        {
                            prodModel.OperationWanted = true;
                            ProductModels.Add(prodModel);
                        }

                        // Reached only by instances not skipped above, so if every instance is
                        // skipped the static list is not assigned here.
                        ProductModel.AllProductsModels = ProductModels;
                    }
                }
            }
            else if (Products?.Count > 0)
            {
                foreach (var prod in Products)
                {
                    // A negative air flow is shown as 0, e.g. -5 becomes 0 while 120 stays 120.
                    var airflow = prod.GetSelectedVariant().AirFlow < 0 ? 0 : prod.GetSelectedVariant().AirFlow;
                    var prodModel = new ProductModel()
                    {
                        Product = prod,
                        ProductCode = prod.GetProductCodeAll(),
                        VariantCode = prod.GetSelectedVariantProductCodeAll(),
                        Airflow = airflow,
                        Systems = systems,
                        PreSelectedSystems = selectedSystems

                    };
                    if (pipingSystems != null)
                    {
                        prodModel.PipingSystems = pipingSystems;
                    }

                    if (drainageSystems != null)
                    {
                        // A copy is stored so the blank entry inserted for fan coils below does
                        // not change the caller's list or other rows.
                        prodModel.DrainageSystems = new List<BelviLixProjectSystem>(drainageSystems);
                    }

                    if (prod.IsSilencerType() || prod.IsFireDamperType() || prod.IsFlowDamperType() || (prod.IsFanType() && prod.IsFanForOneSystem()))
                    {
                        prodModel.SystemsComboEnabled = false;
                    }
                    else
                    {
                        // For a fan coil, the system choice follows the fresh-air feature of its
                        // selected variant; if that variant is not a FanCoilVariant the flag keeps
                        // its default.
                        if(prod is FanCoil fanCoil)
                        {
                            if (fanCoil.GetSelectedVariant() is FanCoilVariant fanCVariant)
                            {
                                prodModel.SystemsComboEnabled = fanCVariant.HasFreshAirFeature();
                            }                            
                            // A blank condensate entry is put first in the row's copy, and the
                            // first system from the passed list whose ID is not "-1" is
                            // preselected; First throws if every system has ID "-1".
                            if (drainageSystems != null && drainageSystems.Any())
                            {
                                prodModel.DrainageSystems.Insert(0, BelviLixProjectSystem.DummySystem("", MagiDefines.EWA_SystemType._PI_ANODEQUA - 1, Utils.PipeSystemType.PipingCondensate));
                                prodModel.SelectedDrainageSystem = drainageSystems.First(sys => sys.ID != "-1");
                            }
                            // ViewConfig is rebuilt for each fan coil, so the last fan coil
                            // processed decides the airflow column: air flows 200 then 0 hide it,
                            // 0 then 200 show it.
                            ViewConfig = GetDefaultConfig();
                            if (fanCoil.GetSelectedVariant().AirFlow <= 0)
                            {
                                ViewConfig.ShowAirflowColumn = false;
                            }
                        } else
                        {
                            // Other products get a system choice only when they have dimension
                            // data.
                            prodModel.SystemsComboEnabled = prod.AirDeviceDimData != null;
                        }
                    }
                    ProductModels.Add(prodModel);
                }
            }
        }

        private void FillProductModelsForUpdateCommand(ProductSet preProductSet, ProductSet postProductSet, List<BelviLixProjectSystem> systems)
        {
            // Every post-update instance gets a row, with no Included or delete filtering.
            foreach (var instance in postProductSet.ProductInstances)
            {
                var prodModel = new ProductModel();
                var product = Products.Find(p => p.ID.Equals(instance.FamilyId) && p.Variants.Any(v => v.ID == instance.VariantId));
                prodModel.Instance = instance;
                // The original instance is matched by instance Id; when none is found OrigInstance
                // and OrigVariantCode stay null.
                prodModel.OrigInstance = preProductSet.ProductInstances?.Find(prod => prod.Id == instance.Id);
                var origProduct = preProductSet.AirDevices?.Find(p => p.ID.Equals(prodModel.OrigInstance?.FamilyId) && p.Variants.Any(v => v.ID == prodModel.OrigInstance?.VariantId));
                prodModel.OrigVariantCode = origProduct?.GetVariantById(prodModel.OrigInstance?.VariantId)?.GetProductCodeAll();
                // A missing product still gets a row, which keeps the original instance and
                // variant code set above.
                if (product == null)
                {
                    prodModel.ProductCode = "Product does not exist.";
                    ProductModels.Add(prodModel);
                    continue;
                }

                prodModel.Product = product;
                prodModel.ProductCode = product.GetProductCodeAll();
                prodModel.VariantCode = product.GetVariantById(instance.VariantId)?.GetProductCodeAll();
                prodModel.Systems = systems;
                prodModel.SpaceName = instance.SpaceName;

                // The system choice here depends on the class string alone: silencers, fire
                // dampers and flow dampers are disabled and every other product is enabled,
                // without the fan or dimension data checks used for inserts.
                if (product.Class == "dSilencerType" || product.Class == "dFireDamperType" || product.Class == "dFlowDamperType")
                {
                    prodModel.SystemsComboEnabled = false;
                }
                else
                {
                    prodModel.SystemsComboEnabled = true;
                }

                // Update rows map replace, update and delete; an insert operation leaves
                // OperationType unset.
                switch (instance.Operation)
                {
                    case ProductInstance.OperationType.OPERATION_REPLACE:
                        prodModel.OperationType = Resources.ReplaceText;
                        break;
                    case ProductInstance.OperationType.OPERATION_UPDATE:
                        prodModel.OperationType = Resources.UpdateText;
                        break;
                    case ProductInstance.OperationType.OPERATION_DELETE:
                        prodModel.OperationType = Resources.DeleteText;
                        break;
                }

                // Every matched row here is marked as wanted.
                prodModel.OperationWanted = true;
                ProductModels.Add(prodModel);
            }
        }

        /// <summary>
        /// Returns the name of the space holding this instance (compared with ==), or null when
        /// Spaces is null or no space holds it; SingleOrDefault throws if two spaces hold it.
        /// </summary>
        private string GetSpaceName(ProductInstance instance)
        {
            return Spaces?.Where(s => s.ProductInstances.Any(inst => inst == instance)).SingleOrDefault()?.Name;
        }
    }
}
