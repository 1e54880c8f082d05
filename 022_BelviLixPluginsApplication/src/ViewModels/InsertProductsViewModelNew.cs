/*
 * Backs a WPF grid of air devices that are being inserted, placed into spaces or updated, with one
 * ProductModelNew row per device in ProductModels. Each of the three constructors fills the rows
 * from a different source: a flat device list, a space project's product instances, or a
 * before/after pair of product sets. Most bound system, power and height properties read from the
 * selected row or rows and write the entered value into every selected row. Because nothing here
 * watches selection, LoadSelectedProductModelValues must be called after the selection changes, so
 * it can redraw the preview and raise notifications for those properties. FillProductModels also
 * sets static members of ProductModelNew, so those are shared by every view model.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using BelviLix.Plugins.Application.Views;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Extensions;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;

using Welvidor.WPFAPI.ViewModels;

using Brushes = System.Windows.Media.Brushes;

#endregion

namespace BelviLix.Plugins.Application.ViewModels
{
    public class InsertProductsViewModelNew : VMBase
    {
        /// <summary>
        /// Column widths in pixels. A width property that returns 0 instead of one of these hides
        /// its column.
        /// </summary>
        public const int STANDARD_COLUMN_WIDTH = 110;
        public const int STANDARD_SYSTEM_COLUMN_WIDTH = 160;
        public const int OPERATION_COLUMN_WIDTH = 100;
        public const int SPACE_COLUMN_WIDTH = 130;
        public const int ORIG_VARIANT_COLUMN_WIDTH = 180;
        public const int MARK_COLUMN_WIDTH = 60;
        public const int VARIANT_COLUMN_WIDTH = 300;
        public const int PRODUCT_COLUMN_WIDTH = 260;
        /// <summary>
        /// Must match the unit text at the end of AirflowTitle's initial value, because
        /// SetViewColumnTitlesAndUnits finds that text and replaces it.
        /// </summary>
        private const string DefaultAirflowUnit = "l/s";

        /// <summary>
        /// One row per device or product instance. The fill methods append to this list and never
        /// clear it.
        /// </summary>
        public List<ProductModelNew> ProductModels { get; set; } = new List<ProductModelNew>();

        /// <summary>
        /// Starts in l/s. It changes only when PlatformSettings gives a different airflow unit.
        /// </summary>
        public string AirflowTitle { get; set; } = Properties.Resources.AirflowText + " (l/s)";

        /// <summary>
        /// Backing store for ModelImageStream. It is null until a preview has been set.
        /// </summary>
        private MemoryStream imageStream = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertProductsViewModelNew"/> class.
        /// </summary>
        /// <param name="products">list of products</param>
        /// <param name="ventilationSystems">list o systems either for ducts or pipes insert method</param>
        /// <param name="pipingSystems">list of systems for pipes insert method</param>
        /// <param name="isAutoCad">apply autocad or revit settings</param>
        /// <param name="selectedSystems">list of selected system GUIDs</param>
        /// <param name="settings">list of platform settings</param>
        /// <param name="config">view configure</param>
        /// <param name="drainageSystems">system list for drainage pipe selection (fancoil)</param>
        public InsertProductsViewModelNew(List<AirDevice> products, List<BelviLixProjectSystem> ventilationSystems,
          List<BelviLixProjectSystem> pipingSystems, bool isAutoCad = true, List<BelviLixProjectSystem> selectedSystems = null,
          PlatformSettings settings = null, InsertProductsViewConfig config = null, List<BelviLixProjectSystem> drainageSystems = null)
        {
            // This static list can be the very ProductModels list of an earlier view model, since
            // the space fill assigns it by reference. Clearing it also clears that list.
            ProductModelNew.AllProductsModels?.Clear();
            Products = products;
            VentilationSystems = ventilationSystems;
            PipingSystems = pipingSystems;
            DrainageSystems = drainageSystems;
            // IsAutoCad is set before the fill because FillProductModels copies it into
            // ProductModelNew.IsAutoCad. GetDefaultConfig, which the fan coil rows call, also
            // reads it.
            IsAutoCad = isAutoCad;
            // Spaces is still null at this point, so FillProductModels takes its flat-list branch.
            // For fan coils, that branch may already set ViewConfig.
            FillProductModels(ventilationSystems, pipingSystems, selectedSystems, drainageSystems);
            VisibilityRoomColumns = false;
            // This runs after the fill because it pushes the settings into rows that must already
            // exist.
            SetViewColumnTitlesAndUnits(settings);
            // It reads Products, which must already be assigned.
            SetDrainageSystemEnabled();
            // A config passed in wins over everything. Otherwise, a ViewConfig the fan coil fill
            // already built is kept, and the default is built only when nothing set one. For
            // example, with no config and a fan coil whose airflow is 0, the config from the fill
            // is kept, and its airflow column stays hidden.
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
        /// Initializes a new instance of the <see cref="InsertProductsViewModelNew"/> class.
        /// </summary>
        /// <param name="spaceProject">Space project</param>
        /// <param name="ventilationSystems">list o systems either for duct or piping engines</param>
  /// <param name="pipingSystems">list o systems either for pipes engine</param>
        /// <param name="config">view configure</param>
        /// <param name="selectedSystems">list of selected system GUIDs</param>
        /// <param name="settings">list of platform settings</param>
        /// <param name="isAcad">if Acad given as parameter</param>
        public InsertProductsViewModelNew(SpaceProject spaceProject, List<BelviLixProjectSystem> ventilationSystems, List<BelviLixProjectSystem> pipingSystems = null, InsertProductsViewConfig config = null,
                                                                List<BelviLixProjectSystem> selectedSystems = null, PlatformSettings settings = null, bool isAcad = false)
        {
            IsAutoCad = isAcad;
            // When the project has floors, the spaces of every floor are merged into one
            // collection. Otherwise the project's own space list is used.
            if (spaceProject.Floors != null && spaceProject.Floors?.Count > 0)
            {
                var spaces = new Spaces();
                foreach (var floor in spaceProject.Floors)
                {
                    spaces.AddRange(floor.SpaceList);
                }

                Spaces = spaces;
            }
            else
            {
                // The shared static row list is cleared only on this path. The floor path leaves
                // it as it is.
                ProductModelNew.AllProductsModels?.Clear();
                Spaces = spaceProject.SpaceList;
            }

            Products = spaceProject.AirDevices;
            // This must come before FillProductModels, because the space branch reads
            // ViewConfig.ShowProductsToDelete.
            SetViewConfiguration(config);
            VentilationSystems = ventilationSystems;
            PipingSystems = pipingSystems;
            // If Spaces is null or empty, this falls back to the flat-list branch over
            // spaceProject.AirDevices. There, a fan coil can replace the config set above with the
            // default one.
            FillProductModels(ventilationSystems,
                              pipingSystems,
                              selectedSystems);
            SetViewColumnTitlesAndUnits(settings);
            VisibilityRoomColumns = true;
            VisibilitySpaceColumn = ViewConfig.ShowSpaceColumn;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertProductsViewModelNew"/> class. Update command
        /// </summary>
        /// <param name="preProductSet">current products in model</param>
        /// <param name="postProductSet">products to be updated</param>
        /// <param name="ventilationSystems">systems for either ducts or pipes</param>
        /// <param name="pipingSystems">systems for  pipes</param>
        /// <param name="config">view configure</param>
        /// <param name="settings">list of settings</param>
        public InsertProductsViewModelNew(ProductSet preProductSet, ProductSet postProductSet, List<BelviLixProjectSystem> ventilationSystems,
            List<BelviLixProjectSystem> pipingSystems = null, InsertProductsViewConfig config = null, PlatformSettings settings = null)
        {
            ProductModelNew.AllProductsModels?.Clear();

            SetViewConfiguration(config);

            VisibilitySpaceColumn = ViewConfig.ShowSpaceColumn;
            // Products is assigned before the update fill because that fill looks up each
            // instance's device in this list.
            Products = postProductSet.AirDevices;
            // Rows built here get no piping systems and no platform settings. IsAutoCad keeps its
            // default value of false.
            FillProductModelsForUpdateCommand(preProductSet, postProductSet, ventilationSystems);

            VentilationSystems = ventilationSystems;
            PipingSystems = pipingSystems;
        }

        public List<BelviLixProjectSystem> VentilationSystems { get; set; }

        public List<BelviLixProjectSystem> PipingSystems { get; set; }

        /// <summary>
        /// These four lists split PipingSystems by system type (supply or return piping) and by
        /// pipe type. Here, Supply or Both leads to the cooling list. Reading any of them requires
        /// PipingSystems to be non-null.
        /// </summary>
        public List<BelviLixProjectSystem> CoolingSystems => PipingSystems
          .FindAll(sys => sys.SystemTypeID == MagiDefines.EWA_SystemType.ST_SUPPLY_PIPING)
          .FindAll(sys => sys.PipeSystemType == Utils.PipeSystemType.Supply || sys.PipeSystemType == Utils.PipeSystemType.Both);

        /// <summary>
        /// Supply-piping systems whose pipe type is Return or Both.
        /// </summary>
        public List<BelviLixProjectSystem> HeatingSystems => PipingSystems
          .FindAll(sys => sys.SystemTypeID == MagiDefines.EWA_SystemType.ST_SUPPLY_PIPING)
          .FindAll(sys => sys.PipeSystemType == Utils.PipeSystemType.Return || sys.PipeSystemType == Utils.PipeSystemType.Both);

        /// <summary>
        /// Return-piping systems whose pipe type is Supply or Both.
        /// </summary>
        public List<BelviLixProjectSystem> ReturnCoolingSystems => PipingSystems
          .FindAll(sys => sys.SystemTypeID == MagiDefines.EWA_SystemType.ST_RETURN_PIPING)
          .FindAll(sys => sys.PipeSystemType == Utils.PipeSystemType.Supply || sys.PipeSystemType == Utils.PipeSystemType.Both);

        /// <summary>
        /// Return-piping systems whose pipe type is Return or Both.
        /// </summary>
        public List<BelviLixProjectSystem> ReturnHeatingSystems => PipingSystems
          .FindAll(sys => sys.SystemTypeID == MagiDefines.EWA_SystemType.ST_RETURN_PIPING)
          .FindAll(sys => sys.PipeSystemType == Utils.PipeSystemType.Return || sys.PipeSystemType == Utils.PipeSystemType.Both);

        public List<BelviLixProjectSystem> DrainageSystems { get; set; }

        /// <summary>
        /// Items for the ventilation system combo. With one selected row, or several rows that
        /// share a ClassName, it returns the first selected row's own SystemsByType. With no
        /// selection or mixed classes, it returns the full VentilationSystems list. For example,
        /// two rows of one class plus one row of another class gives the full list.
        /// </summary>
        public List<BelviLixProjectSystem> VentilationSystemsByType
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                // Raised while the item list is read, so the combo re-reads its selected item
                // against the new items.
                NotifyPropertyChanged(nameof(SelectedSystem));
                if (selected.Count == 1)
                {
                    return selected[0].SystemsByType;
                }
                if (selected.Count > 0)
                {
                    var className = selected[0].ClassName;
                    if (selected.FindAll(model => model.ClassName == className).Count == selected.Count)
                    {
                        return selected[0].SystemsByType;
                    }
                }

                return VentilationSystems;
            }
        }

        /// <summary>
        /// The getter shows a value only when exactly one row is selected, and gives null
        /// otherwise. The setter writes to every selected row, so choosing a system while several
        /// rows are selected applies it to all of them. The cooling, heating, return and drainage
        /// properties below follow the same pattern.
        /// </summary>
        public BelviLixProjectSystem SelectedSystem
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                return selected.Count != 1 ? null : selected[0].SelectedSystem;
            }

            set
            {
                foreach (var model in ProductModels)
                {
                    if (model.IsSelected)
                    {
                        model.SelectedSystem = value;
                    }
                }
                NotifyPropertyChanged(nameof(SelectedSystem));
            }
        }

        public BelviLixProjectSystem SelectedCoolingSystem
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                return selected.Count != 1 ? null : selected[0].SelectedCoolingSystem;
            }

            set
            {
                foreach (var model in ProductModels)
                {
                    if (model.IsSelected)
                    {
                        model.SelectedCoolingSystem = value;
                    }
                }
                NotifyPropertyChanged(nameof(SelectedCoolingSystem));
            }
        }

        public BelviLixProjectSystem SelectedCoolingReturnSystem
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                return selected.Count != 1 ? null : selected[0].SelectedCoolingRetSystem;
            }

            set
            {
                foreach (var model in ProductModels)
                {
                    if (model.IsSelected)
                    {
                        model.SelectedCoolingRetSystem = value;
                    }
                }
                NotifyPropertyChanged(nameof(SelectedCoolingReturnSystem));
            }
        }

        public BelviLixProjectSystem SelectedHeatingSystem
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                return selected.Count != 1 ? null : selected[0].SelectedHeatingSystem;
            }

            set
            {
                foreach (var model in ProductModels)
                {
                    if (model.IsSelected)
                    {
                        model.SelectedHeatingSystem = value;
                    }
                }
                NotifyPropertyChanged(nameof(SelectedHeatingSystem));
            }
        }

        public BelviLixProjectSystem SelectedHeatingReturnSystem
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                return selected.Count != 1 ? null : selected[0].SelectedHeatingRetSystem;
            }

            set
            {
                foreach (var model in ProductModels)
                {
                    if (model.IsSelected)
                    {
                        model.SelectedHeatingRetSystem = value;
                    }
                }
                NotifyPropertyChanged(nameof(SelectedHeatingReturnSystem));
            }
        }

        public BelviLixProjectSystem SelectedDrainageSystem
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                return selected.Count != 1 ? null : selected[0].SelectedDrainageSystem;
            }

            set
            {
                foreach (var model in ProductModels)
                {
                    if (model.IsSelected)
                    {
                        model.SelectedDrainageSystem = value;
                    }
                }
                NotifyPropertyChanged(nameof(SelectedDrainageSystem));
            }
        }

        /// <summary>
        /// The getter gives 0 unless exactly one row is selected. The setter changes only selected
        /// rows that are cooling devices and leaves the other selected rows as they are.
        /// </summary>
        public double CoolingPower
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                return selected.Count != 1 ? 0 : selected[0].CoolingPower;
            }

            set
            {
                foreach (var model in ProductModels)
                {
                    if (model.IsSelected && model.IsCoolingDevice)
                    {
                        model.CoolingPower = value;
                    }
                }
                NotifyPropertyChanged(nameof(CoolingPower));
            }
        }

        /// <summary>
        /// Same pattern as CoolingPower, but the setter only changes selected rows that are heating
        /// devices.
        /// </summary>
        public double HeatingPower
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                return selected.Count != 1 ? 0 : selected[0].HeatingPower;
            }

            set
            {
                foreach (var model in ProductModels)
                {
                    if (model.IsSelected && model.IsHeatingDevice)
                    {
                        model.HeatingPower = value;
                    }
                }
                NotifyPropertyChanged(nameof(HeatingPower));
            }
        }

        /// <summary>
        /// True only when at least one row is selected, all selected rows share a ClassName, and
        /// each of them allows ventilation systems and has dimension data. A single failing row
        /// disables the combo.
        /// </summary>
        public bool SystemsComboEnabled
        {
            get
            {
                if (AreAllSelectedProductsSameClass())
                {
                    foreach (var model in ProductModels)
                    {
                        if (model.IsSelected)
                        {

                            if (!model.EnableVentilationSystems() || model.Product.AirDeviceDimData == null)
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Needs the same single-class selection, and each selected row must have a positive
        /// cooling power and must not have its cooling system locked. A power of 0 or less disables
        /// the combo.
        /// </summary>
        public bool CoolingComboEnabled
        {
            get
            {
                if (AreAllSelectedProductsSameClass())
                {
                    foreach (var model in ProductModels)
                    {
                        if (model.IsSelected)
                        {
                            if (model.CoolingPower <= 0 || model.CoolingSystemSelectionLocked)
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Return combos are always disabled under AutoCAD. Otherwise the rule is the same as for
        /// CoolingComboEnabled, but with the return lock.
        /// </summary>
        public bool CoolingReturnComboEnabled
        {
            get
            {
                if (IsAutoCad)
                {
                    return false;
                }

                if (AreAllSelectedProductsSameClass())
                {
                    foreach (var model in ProductModels)
                    {
                        if (model.IsSelected)
                        {
                            if (model.CoolingPower <= 0 || model.CoolingReturnSystemSelectionLocked)
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Each selected row must have a positive heating power and must not have its heating
        /// system locked.
        /// </summary>
        public bool HeatingComboEnabled
        {
            get
            {
                if (AreAllSelectedProductsSameClass())
                {
                    foreach (var model in ProductModels)
                    {
                        if (model.IsSelected)
                        {
                            if (model.HeatingPower <= 0 || model.HeatingSystemSelectionLocked)
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }

                return false;
            }
        }

        public bool HeatingReturnComboEnabled
        {
            get
            {
                if (IsAutoCad)
                {
                    return false;
                }

                if (AreAllSelectedProductsSameClass())
                {
                    foreach (var model in ProductModels)
                    {
                        if (model.IsSelected)
                        {
                            if (model.HeatingPower <= 0 || model.HeatingReturnSystemSelectionLocked)
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Rows with no product, and cooling beam or fan coil rows, are skipped. The first other
        /// row decides the result. Without an instance, the product's AllowSymbolSelection flag
        /// decides. With an instance and symbols allowed, the result is true only for an Insert
        /// operation. With an instance and symbols not allowed, the loop moves to the next row. If
        /// every row is skipped, the result is false.
        /// </summary>
        public bool SymbolButtonEnabled
        {
            get
            {
                if (!AreAllSelectedProductsSameClass())
                {
                    return false;
                }

                var prodList = ProductModels.FindAll(model => model.IsSelected);
                foreach (var product in prodList)
                {
                    if (product.Product == null || product.Product.Class == "CoolingBeamType" ||
                        product.Product.Class == "FancoilUnitType")
                    {
                        continue;
                    }

                    if (product.Instance == null)
                    {
                        return product.Product.AllowSymbolSelection;
                    }

                    if (product.Product.AllowSymbolSelection)
                    {
                        return product.Instance.Operation == ProductInstance.OperationType.Insert;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Unlike the other buttons, one selected row that supports arrows is enough, whatever the
        /// classes of the other selected rows.
        /// </summary>
        public bool ArrowSymbolButtonEnabled => 
            ProductModels.FindAll(model => model.IsSelected).Exists(prod => prod.ArrowSymbolSupported);

        /// <summary>
        /// Looks at every row, selected or not. Under Revit, the return combo shows as soon as any
        /// row is a cooling beam or fan coil.
        /// </summary>
        public Visibility VisibilityPipeSystemsReturnCombo
        {
            get
            {
                if (IsAutoCad)
                {
                    return Visibility.Collapsed;
                }

                if (ProductModels.Exists(prod => prod.Product?.Class == "CoolingBeamType" || prod.Product?.Class == "FancoilUnitType"))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same class check as above, but it also applies under AutoCAD.
        /// </summary>
        public Visibility VisibilityPipeSystemsCombo
        {
            get
            {
                if (ProductModels.Exists(prod => prod.Product?.Class == "CoolingBeamType" || prod.Product?.Class == "FancoilUnitType"))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public Visibility VisibilityDrainageCombo
        {
            get
            {
                // A non-null but empty drainage list still shows the combo.
                return DrainageSystems != null ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Set once by SetDrainageSystemEnabled in the flat-list constructor, so it does not change
        /// with the selection.
        /// </summary>
        public bool DrainageSystemComboEnabled { get; set; }

        /// <summary>
        /// The power fields follow their combos, so a locked system also locks the power input.
        /// </summary>
        public bool HeatingPowerFieldEnabled => HeatingComboEnabled;

        public bool CoolingPowerFieldEnabled => CoolingComboEnabled;

        public Visibility AirflowArrowFieldsVisible
        {
            get
            {
                if (!IsAutoCad)
                {
                    return Visibility.Visible;
                }

                // Hidden, unlike Collapsed, keeps the fields' layout space, so the rest of the
                // form does not move under AutoCAD.
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// The getter returns the common height of all selected rows, or 0 when they differ or
        /// nothing is selected. The float comparison is exact, so 2.5 and 2.5000001 count as
        /// different and give 0.
        /// </summary>
        public float HeightLevel
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                if (selected.Count > 0)
                {
                    var reference = selected[0].HeightLevel;
                    foreach (var model in selected)
                    {
                        if (!reference.Equals(model.HeightLevel))
                        {
                            return 0;
                        }
                    }

                    return reference;
                }

                return 0;
            }

            set
            {
                var selectedOnly = ProductModels.FindAll(model => model.IsSelected);
                foreach (var model in selectedOnly)
                {
                    model.HeightLevel = value;
                }
                // The three other level properties are raised after the change, so bound fields
                // re-read the values the rows now hold.
                NotifyPropertyChanged(nameof(HeightLevel));
                NotifyPropertyChanged(nameof(BottomHeightLevel));
                NotifyPropertyChanged(nameof(TopHeightLevel));
                NotifyPropertyChanged(nameof(ConnectionHeightLevel));
            }
        }

        /// <summary>
        /// Shows a value only for a single selected row. The setter passes its own property name to
        /// SetHeightLevel, so each row knows which level was entered.
        /// </summary>
        public float BottomHeightLevel
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                if (selected.Count == 1)
                {
                    return selected[0].BottomHeightLevel;
                }

                return 0;
            }

            set
            {
                var selectedOnly = ProductModels.FindAll(model => model.IsSelected);
                selectedOnly.ForEach(model =>
                {
                    model.SetHeightLevel(value, nameof(BottomHeightLevel));
                });
                NotifyPropertyChanged(nameof(HeightLevel));
                NotifyPropertyChanged(nameof(TopHeightLevel));
                NotifyPropertyChanged(nameof(ConnectionHeightLevel));
            }
        }

        public float TopHeightLevel
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                if (selected.Count == 1)
                {
                    return selected[0].TopHeightLevel;
                }

                return 0;
            }

            set
            {
                var selectedOnly = ProductModels.FindAll(model => model.IsSelected);
                selectedOnly.ForEach(model =>
                {
                    model.SetHeightLevel(value, nameof(TopHeightLevel));
                });
                NotifyPropertyChanged(nameof(HeightLevel));
                NotifyPropertyChanged(nameof(BottomHeightLevel));
                NotifyPropertyChanged(nameof(ConnectionHeightLevel));
            }
        }

        public float ConnectionHeightLevel
        {
            get
            {
                var selected = ProductModels.FindAll(model => model.IsSelected);
                if (selected.Count == 1)
                {
                    return selected[0].ConnectionHeightLevel;
                }

                return 0;
            }

            set
            {
                var selectedOnly = ProductModels.FindAll(model => model.IsSelected);
                selectedOnly.ForEach(model =>
                {
                    model.SetHeightLevel(value, nameof(ConnectionHeightLevel));
                });
                NotifyPropertyChanged(nameof(HeightLevel));
                NotifyPropertyChanged(nameof(BottomHeightLevel));
                NotifyPropertyChanged(nameof(TopHeightLevel));
            }
        }

        /// <summary>
        /// Bottom, top and connection levels can be edited only with no selection or a single
        /// selection. Their getters give 0 for several selected rows.
        /// </summary>
        public bool BottomTopLevelsEnabled => ProductModels.FindAll(model => model.IsSelected).Count <= 1;

        public MemoryStream ModelImageStream
        {
            get => imageStream;
            set
            {
                imageStream = value;
                // ModelImageSource is raised as well, because it is built from this stream on each
                // read.
                NotifyPropertyChanged(nameof(ModelImageStream));
                NotifyPropertyChanged(nameof(ModelImageSource));
            }
        }

        /// <summary>
        /// A new BitmapImage is built on each read. OnLoad reads the whole stream during EndInit,
        /// so the image does not depend on the stream staying open afterwards.
        /// </summary>
        public ImageSource ModelImageSource
        {
            get
            {
                if (ModelImageStream == null)
                {
                    return null;
                }

                var img = new BitmapImage();
                img.BeginInit();
                img.StreamSource = ModelImageStream;
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.EndInit();
                return img;
            }
        }

        public List<AirDevice> Products { get; set; }

        public Spaces Spaces { get; set; }

        public bool VisibilityRoomColumns { get; set; }

        public bool VisibilitySpaceColumn { get; set; }

        public bool IsAutoCad { get; set; }

        public InsertProductsViewConfig ViewConfig { get; set; }

        /// <summary>
        /// Each of these width properties returns 0 to hide its column when the view config or the
        /// space column flag turns it off.
        /// </summary>
        public int OperationColumnWidth => ViewConfig.ShowOperationColumn ? OPERATION_COLUMN_WIDTH : 0;

        public int SpaceColumnWidth => VisibilitySpaceColumn ? SPACE_COLUMN_WIDTH : 0;

        public int OrigVariantColumnWidth => ViewConfig.ShowUpdateProductColumns ? ORIG_VARIANT_COLUMN_WIDTH : 0;

        public int MarkColumnWidth => ViewConfig.ShowUpdateProductColumns ? MARK_COLUMN_WIDTH : 0;

        public int ProductColumnWidth => PRODUCT_COLUMN_WIDTH;

        public int VariantColumnWidth => VARIANT_COLUMN_WIDTH;

        /// <summary>
        /// Call this after the row selection changes. The combo items are raised first, so the
        /// items are in place before the selections below are re-read.
        /// </summary>
        public void LoadSelectedProductModelValues()
        {
            NotifyPropertyChanged(nameof(VentilationSystemsByType));

            var selectedProducts = ProductModels.FindAll(model => model.IsSelected);
            if (selectedProducts.Count == 1)
            {
                // The single selected row must have a Product and a SelectedVariant. The preview
                // is drawn from the product's model stream with the variant's geometry parameters,
                // as a 200 by 200 PNG.
                var qpdService = new QmodelService(selectedProducts[0].Product.GetModelStream(), selectedProducts[0].SelectedVariant.GeometryModelParams);
                var memStream = new MemoryStream();
                // If DrawPng returns false, ModelImageStream is left as it was, so the previous
                // preview remains.
                if (qpdService.DrawPng(ref memStream, 200, 200, 70f, -10f, 1.1f))
                {
                    ModelImageStream = memStream;
                }
            }
            else
            {
                // With no selection or several selected rows, the preview is replaced by an empty
                // stream, not by null.
                ModelImageStream = new MemoryStream();
            }

            // Every selection-dependent property is raised, because their getters compute from the
            // current selection and nothing else notifies them.
            NotifyPropertyChanged(nameof(SelectedSystem));
            NotifyPropertyChanged(nameof(SelectedCoolingSystem));
            NotifyPropertyChanged(nameof(SelectedCoolingReturnSystem));
            NotifyPropertyChanged(nameof(SelectedHeatingSystem));
            NotifyPropertyChanged(nameof(SelectedHeatingReturnSystem));
            NotifyPropertyChanged(nameof(SelectedDrainageSystem));
            NotifyPropertyChanged(nameof(CoolingPower));
            NotifyPropertyChanged(nameof(HeatingPower));
            NotifyPropertyChanged(nameof(HeightLevel));
            NotifyPropertyChanged(nameof(BottomHeightLevel));
            NotifyPropertyChanged(nameof(TopHeightLevel));
            NotifyPropertyChanged(nameof(ConnectionHeightLevel));
            NotifyPropertyChanged(nameof(SystemsComboEnabled));
            NotifyPropertyChanged(nameof(CoolingComboEnabled));
            NotifyPropertyChanged(nameof(CoolingReturnComboEnabled));
            NotifyPropertyChanged(nameof(HeatingComboEnabled));
            NotifyPropertyChanged(nameof(HeatingReturnComboEnabled));
            NotifyPropertyChanged(nameof(DrainageSystemComboEnabled));
            NotifyPropertyChanged(nameof(HeatingPowerFieldEnabled));
            NotifyPropertyChanged(nameof(CoolingPowerFieldEnabled));
            NotifyPropertyChanged(nameof(SymbolButtonEnabled));
            NotifyPropertyChanged(nameof(ArrowSymbolButtonEnabled));
            NotifyPropertyChanged(nameof(BottomTopLevelsEnabled));
        }

        /// <summary>
        /// Default config for the flat-list path. The user code column is shown only under AutoCAD.
        /// Flags not set here keep the initial values of InsertProductsViewConfig.
        /// </summary>
        private InsertProductsViewConfig GetDefaultConfig()
        {
            return new InsertProductsViewConfig
            {
                ShowUserCodeColumn = IsAutoCad,
                ShowOperationColumn = false,
                ShowProductsToDelete = false,
                ShowSymbolSelection = false,
                ShowSystemSelectionColumn = true,
                ShowAirflowColumn = true,
            };
        }

        /// <summary>
        /// False when nothing is selected, so every combo that depends on it is disabled until at
        /// least one row is selected.
        /// </summary>
        private bool AreAllSelectedProductsSameClass()
        {
            var selectedProducts = ProductModels.FindAll(prod => prod.IsSelected);
            return selectedProducts.Count > 0 && !selectedProducts.Exists(prod => prod.ClassName != selectedProducts[0].ClassName);
        }

        /// <summary>
        /// The selected variant of the first fan coil in the list is checked. If it is not a fan
        /// coil variant, the combo stays disabled.
        /// </summary>
        private void SetDrainageSystemEnabled()
        {
            // Only the first FanCoil in Products is checked. Its selected variant enables the
            // combo only if it is a FanCoilVariant with the cooling feature.
            if (Products.Exists(prod => prod is FanCoil))
            {
                if (Products.First(prod => prod is FanCoil).GetSelectedVariant() is FanCoilVariant variant)
                {
                    DrainageSystemComboEnabled = variant.HasCoolingFeature();
                    return;
                }
            }

            DrainageSystemComboEnabled = false;
        }

        /// <summary>
        /// Default config for the space and update paths. Unlike GetDefaultConfig, it shows the
        /// operation column and rows marked for deletion, and hides the user code column.
        /// </summary>
        private void SetViewConfiguration(InsertProductsViewConfig config)
        {
            var defaultConfig = new InsertProductsViewConfig
            {
                ShowUserCodeColumn = false,
                ShowOperationColumn = true,
                ShowProductsToDelete = true
            };
            ViewConfig = config ?? defaultConfig;
        }

        private void SetViewColumnTitlesAndUnits(PlatformSettings settings)
        {
            // When settings are given, AirFlowUnit must be non-null. With an empty unit or l/s,
            // nothing changes, and the rows also keep their own Settings.
            if (settings != null && !string.IsNullOrEmpty(settings.AirFlowUnit.Value)
                                 && settings.AirFlowUnit.Value != DefaultAirflowUnit)
            {
                // Replaces every "l/s" in the title. For example, a unit of m3/h turns
                // "<AirflowText> (l/s)" into "<AirflowText> (m3/h)".
                AirflowTitle = AirflowTitle.Replace(DefaultAirflowUnit, settings.AirFlowUnit.Value);
                ProductModels.ForEach(model => model.Settings = settings);
            }
        }

        private void FillProductModels(List<BelviLixProjectSystem> systems,
                                       List<BelviLixProjectSystem> pipingSystems,
                                       List<BelviLixProjectSystem> selectedSystems,
                                       List<BelviLixProjectSystem> drainageSystems = null)
        {
            // These statics are shared by every ProductModelNew. The last view model to fill its
            // rows becomes the one they point to.
            ProductModelNew.IsAutoCad = IsAutoCad;
            ProductModelNew.ViewModel = this;
            // Placed instances are used when spaces exist. Otherwise there is one row per device
            // in Products. In the space branch, nothing is built unless Products is also
            // non-empty.
            if (Spaces?.Count > 0)
            {
                if (Products?.Count > 0)
                {
                    foreach (var instance in Spaces.SelectMany(space => space.ProductInstances))
                    {
                        // Instances marked for deletion are hidden when the config says so. They
                        // are still flagged as executable, so the operation can run without a row.
                        if (!ViewConfig.ShowProductsToDelete && instance.Operation == ProductInstance.OperationType.Delete)
                        {
                            instance.CanExecuteOperation = true;
                            continue;
                        }

                        var prodModel = new ProductModelNew();
                        // A device matches when its ID equals the instance's family ID and one of
                        // its variants has the instance's variant ID.
                        var prod = Products.Find(
                          p => p.ID.Equals(instance.FamilyId) && p.Variants.Any(
                            v => v.ID == instance.VariantId));

                        // A missing device still gets a placeholder row. That row has no Product
                        // and is added whatever the instance's Included value is.
                        if (prod == null)
                        {
                            prodModel.ProductCode = "Product does not exist.";
                            ProductModels.Add(prodModel);
                            continue;
                        }

                        prodModel.Instance = instance;
                        prodModel.Product = prod;
                        prodModel.ProductCode = prod.GetProductCodeAll();
                        prodModel.VariantCode = prod.GetVariantById(instance.VariantId)?.GetProductCodeAll() ?? null;
                        prodModel.SpaceName = GetSpaceName(instance);
                        prodModel.Systems = systems;
                        if (pipingSystems != null)
                        {
                            prodModel.PipingSystems = pipingSystems;
                        }
                        prodModel.PreSelectedSystems = selectedSystems;
                        // Systems and preselected systems are assigned before
                        // SetPreSelectedSystems, which works on those lists.
                        prodModel.SetPreSelectedSystems();

                        switch (instance.Operation)
                        {
                            case ProductInstance.OperationType.Insert:
                                prodModel.OperationType = Properties.Resources.InsertText;
                                break;
                            case ProductInstance.OperationType.Update:
                                prodModel.OperationType = Properties.Resources.UpdateText;
                                break;
                            case ProductInstance.OperationType.Delete:
                                prodModel.OperationType = Properties.Resources.DeleteText;
                                break;
                            // Operations other than these three leave OperationType unset.
                            default:
                                break;
                        }

                        // Only instances whose Included is true get a row. False or null drops the
                        // row, even though it was fully built.
                        if (prodModel.Instance.Included == true)
                        {
                            prodModel.OperationWanted = true;
                            ProductModels.Add(prodModel);
                        }

                        // Points the shared static list at this view model's ProductModels on
                        // every pass, by reference.
                        ProductModelNew.AllProductsModels = ProductModels;
                    }
                }
            }
            else
            {
                if (Products?.Count > 0)
                {
                    foreach (var product in Products)
                    {
                        var variant = product.GetSelectedVariant();
                        // Negative airflow is clamped, so a variant airflow of -5 shows as 0.
                        var airflow = variant.AirFlow < 0 ? 0 : variant.AirFlow;
                        var row = new ProductModelNew
                        {
                            Product = product,
                            ProductCode = product.GetProductCodeAll(),
                            VariantCode = product.GetSelectedVariantProductCodeAll(),
                            Airflow = airflow,
                            Systems = systems,
                            PreSelectedSystems = selectedSystems
                        };
                        // The row's piping list is replaced only when one is given. Otherwise the
                        // row keeps its own initial value.
                        if (pipingSystems != null)
                        {
                            row.PipingSystems = pipingSystems;
                        }

                        if (drainageSystems != null)
                        {
                            // Each row gets its own copy of the list, so the insert below changes
                            // only that row.
                            row.DrainageSystems = new List<BelviLixProjectSystem>(drainageSystems);
                        }
                        row.SetPreSelectedSystems();

                        // Drainage systems are set up only for fan coils.
                        if (product is FanCoil fancoil)
                        {
                            if (drainageSystems != null && drainageSystems.Any())
                            {
                                // An empty "no system" entry is put first in the row's own copy
                                // of the drainage list, so the caller's list and the other rows
                                // stay as they are. The default selection is the first system
                                // whose ID is not "-1".
                                row.DrainageSystems.Insert(0, BelviLixProjectSystem.DummySystem("", MagiDefines.EWA_SystemType.ST_UNDEFINED, Utils.PipeSystemType.Undefined));
                                // If every drainage system has the ID "-1", First throws
                                // InvalidOperationException.
                                row.SelectedDrainageSystem = drainageSystems.First(sys => sys.ID != "-1");
                            }
                            // Each fan coil replaces ViewConfig with a fresh default, so the last
                            // fan coil decides ShowAirflowColumn. For example, fan coils with
                            // airflows of 0 and then 30 leave the airflow column shown.
                            ViewConfig = GetDefaultConfig();
                            if (fancoil.GetSelectedVariant().AirFlow <= 0)
                            {
                                ViewConfig.ShowAirflowColumn = false;
                            }
                        }

                        ProductModels.Add(row);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one row per instance in the after set. Each row gets its original instance and
        /// variant code from the before set. Rows are always marked as wanted, whatever Included or
        /// ShowProductsToDelete say.
        /// </summary>
        private void FillProductModelsForUpdateCommand(ProductSet preProductSet, ProductSet postProductSet, List<BelviLixProjectSystem> systems)
        {
            foreach (var instance in postProductSet.ProductInstances)
            {
                var prodModel = new ProductModelNew();
                // The device is matched by family ID and variant ID, in the same way as in the
                // space fill.
                var prod = Products.Find(
                  p => p.ID.Equals(instance.FamilyId) && p.Variants.Any(
                    v => v.ID == instance.VariantId));

                prodModel.Instance = instance;
                // The original instance is matched by Id and may be null, which leaves the
                // original variant code null. As in the insert fill, a missing product gets a
                // placeholder row with no Product.
                prodModel.OrigInstance = preProductSet.ProductInstances?.Find(inst => inst.Id == instance.Id);
                // The guard inside the predicate means a missing original instance matches no
                // device, instead of failing on a null.
                var origProd = preProductSet.AirDevices?.Find(
                  p => prodModel.OrigInstance != null && p.ID.Equals(prodModel.OrigInstance.FamilyId) && p.Variants.Any(
                    v => v.ID == prodModel.OrigInstance.VariantId));
                prodModel.OrigVariantCode = origProd?.GetVariantById(prodModel.OrigInstance?.VariantId)?.GetProductCodeAll() ?? null;
                if (prod == null)
                {
                    prodModel.ProductCode = "Product does not exist.";
                    ProductModels.Add(prodModel);
                    continue;
                }

                prodModel.Product = prod;
                prodModel.ProductCode = prod.GetProductCodeAll();
                prodModel.VariantCode = prod.GetVariantById(instance.VariantId)?.GetProductCodeAll() ?? null;
                prodModel.Systems = systems;
                // The space name comes from the instance itself, since this path has no Spaces.
                prodModel.SpaceName = instance.SpaceName;

                switch (instance.Operation)
                {
                    case ProductInstance.OperationType.Replace:
                        prodModel.OperationType = Properties.Resources.ReplaceText;
                        break;
                    case ProductInstance.OperationType.Update:
                        prodModel.OperationType = Properties.Resources.UpdateText;
                        break;
                    case ProductInstance.OperationType.Delete:
                        prodModel.OperationType = Properties.Resources.DeleteText;
                        break;
                    // An Insert operation, or any other operation not listed, leaves OperationType
                    // unset.
                    default:
                        break;
                }

                prodModel.OperationWanted = true;
                ProductModels.Add(prodModel);
            }
        }

        /// <summary>
        /// Finds the space whose instance list contains this exact instance. It returns null when
        /// no space holds it. SingleOrDefault throws if more than one space holds it.
        /// </summary>
        private string GetSpaceName(ProductInstance instance)
        {
            return Spaces?.Where(s => s.ProductInstances.Any(inst => inst == instance)).SingleOrDefault()?.Name;
        }

    }
}
