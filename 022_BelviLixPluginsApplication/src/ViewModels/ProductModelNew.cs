/*
 * Presents one air device as a bindable model: either a catalogue product with its selected
 * variant, or a placed product instance when `Instance` is set. Most properties read and write the
 * instance when there is one and otherwise go to `Product.GetSelectedVariant()`, raising
 * `NotifyPropertyChanged` where the view must refresh. Family-wide values such as user code and
 * symbols are copied to every model in the static `AllProductsModels` whose instance shares this
 * instance's `FamilyId`. Height levels combine the stored level with part offsets read from the
 * geometry model through `QmodelService`, and `SetHeightLevel` reuses the offsets those getters
 * cache. `SetPreSelectedSystems` picks the duct and pipe systems from `Systems`,
 * `PreSelectedSystems` and the lists on the static `ViewModel`.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows;
using Image = System.Drawing.Image;
using Welvidor.WPFAPI.ViewModels;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Extensions;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using System;

namespace BelviLix.Plugins.Application.ViewModels
{
    public class ProductModelNew : VMBase
    {
        #region Public Fields

        /// <summary>
        /// Shared by every model; `SetPreSelectedSystems` reads its cooling and heating system
        /// lists, so it must be assigned before that call for any cooling or heating device.
        /// </summary>
        public static InsertProductsViewModelNew ViewModel;

        /// <summary>
        /// Shared list of all models; when null, edits to user code and symbols stay on this model
        /// alone. Every model in it is matched through `model.Instance.FamilyId`.
        /// </summary>
        public static List<ProductModelNew> AllProductsModels;

        #endregion

        #region Private Fields

        /// <summary>
        /// Backing fields for the two images; the setters below also write these fields directly on
        /// the other models of the same family.
        /// </summary>
        private BitmapImage symbolImage;

        private BitmapImage airflowArrowImage;
        /// <summary>
        /// Offsets of the part's top, bottom and ventilation connection relative to `HeightLevel`,
        /// read from the geometry model. Zero is treated as "not yet read" by the top and bottom
        /// getters.
        /// </summary>
        private double relativeTopLevel = 0;
        private double relativeBottomLevel = 0;
        private double relativeConnectionLevel = 0;

        #endregion

        #region Public Properties

        public static bool IsAutoCad { get; set; }
        /// <summary>
        /// When null, airflow values are passed through in liters per second with no unit
        /// conversion.
        /// </summary>
        public PlatformSettings Settings { get; set; }
        public bool IsSelected { get; set; }
        public ProductInstance Instance { get; set; }
        public ProductInstance OrigInstance { get; set; }
        public AirDevice Product { get; set; }
        public string ProductCode { get; set; }
        public string VariantCode { get; set; }
        public string OrigVariantCode { get; set; }
        /// <summary>
        /// Exposes the product's own variant list, so edits made through it change the product.
        /// </summary>
        public List<AirDeviceVariant> Variants => Product.Variants;

        public ProductVariant SelectedVariant
        {
            // For an instance the variant is found by `Instance.VariantId`; otherwise the
            // product's own selection is used. Without an instance, the result follows whatever
            // the setter last marked as selected.
            get
            {
                if (Instance != null)
                    return Product.Variants.Find(vari => (vari.ID == Instance.VariantId));
                else
                    return Product.GetSelectedVariant();
            }
            // Matches by `ProductCode`, not by ID, and ignores `Instance`. Selection is stored as
            // a string flag: every variant is cleared to "" and the match set to "1". If nothing
            // matches, the current selection is kept. `Airflow` is notified because its getter
            // reads the selected variant.
            set
            {
                var matchingVariant = Product.Variants.Find(vari => (vari.ProductCode == value.ProductCode));
                if (matchingVariant != null)
                {
                    Product.Variants.ForEach(vari => { vari.Selected = ""; });
                    matchingVariant.Selected = "1";
                    NotifyPropertyChanged(nameof(Airflow));
                }
            }
        }

        /// <summary>
        /// A placed instance keeps its variant, so the combo is only enabled for a catalogue
        /// product with two or more variants to choose from.
        /// </summary>
        public bool VariantComboEnabled
        {
            get
            {
                if (Instance != null)
                    return false;
                return Product.Variants.Count > 1;
            }
        }


        public string SpaceName { get; set; }

        public string OperationType { get; set; }

        /// <summary>
        /// Without an instance the getter returns false and the setter does nothing.
        /// </summary>
        public bool OperationWanted
        {
            get
            {
                return Instance?.CanExecuteOperation ?? false;
            }
            set
            {
                if (Instance != null)
                    Instance.CanExecuteOperation = value;

            }
        }

        public float Airflow
        {
            // An air device instance supplies its own airflow; any other case, including an
            // instance of another type, reads the selected variant. Stored values are in liters
            // per second and converted to `Settings.AirFlowUnit` for display. Without settings,
            // the variant branch reads the selected variant by index rather than through
            // `GetSelectedVariant`.
            get
            {
                if (Instance is AirDeviceInstance deviceInstance)
                {
                    if (Settings != null)
                    {
                        return (float)UnitConverter.LitersPerSecondToTargetUnit((float)deviceInstance.AirFlow, Settings.AirFlowUnit.Value);
                    }
                    else
                    {
                        return (float)deviceInstance.AirFlow;
                    }
                    
                }
                else
                {
                    if (Settings != null)
                    {
                        return UnitConverter.LitersPerSecondToTargetUnit(Product.GetSelectedVariant().AirFlow, Settings.AirFlowUnit.Value);
                    }
                    else
                    {
                        return Product.Variants[Product.GetSelectedVariantIndex()].AirFlow;
                    }
                    
                }
            }
            // The inverse of the getter: the value arrives in the display unit and is converted
            // back to liters per second before storing. It is written to the instance only when
            // that is an `AirDeviceInstance`, otherwise to the selected variant.
            set
            {
                float litersPerSecond = value;

                if (Settings != null)
                    litersPerSecond = UnitConverter.UnitToLitersPerSecond(value, Settings.AirFlowUnit.Value);

                if (Instance is AirDeviceInstance deviceInstance)
                    deviceInstance.AirFlow = litersPerSecond;
                else
                    Product.GetSelectedVariant().AirFlow = litersPerSecond;
            }
        }

        /// <summary>
        /// Read from the instance when bound to one, else from the selected variant.
        /// </summary>
        public string UserCode
        {
            get
            {
                if (Instance != null)
                    return Instance.UserCode;
                else
                    return Product.GetSelectedVariant().UserCode;
            }
            // For an instance, the new code is copied to every model in `AllProductsModels` with
            // the same `FamilyId`. This includes this model if it is in the list, and each one is
            // notified so all rows refresh together. Without an instance only the variant changes
            // and no notification is raised here.
            set
            {
                if (Instance != null)
                {
                    Instance.UserCode = value;
                    if (AllProductsModels != null)
                    {
                        AllProductsModels.FindAll(model => model.Instance.FamilyId == Instance.FamilyId).ForEach(model =>
                        {
                            model.Instance.UserCode = Instance.UserCode;
                            model.NotifyPropertyChanged(nameof(UserCode));
                        });
                    }
                }

                else
                {
                    Product.GetSelectedVariant().UserCode = value;
                }
            }
        }

        /// <summary>
        /// The user code is locked only while modifying an existing instance; new instances and
        /// catalogue products can edit it.
        /// </summary>
        public bool UserCodeEnabled
        {
            get
            {
                if (Instance != null)
                {
                    if (Instance.Operation == ProductInstance.OperationType.Modify)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Checks in order: a climate beam instance, then a climate beam variant, then a fan coil
        /// variant; anything else yields 0. `Math.Round` uses round-half-to-even by default, so 2.5
        /// gives 2 and 3.5 gives 4.
        /// </summary>
        public double CoolingPower
        {
            get
            {
                if (Instance is ClimateBeamInstance climateBeamGroup)
                    return Math.Round(climateBeamGroup.CoolingPower);

                if (Product.GetSelectedVariant() is ClimateBeamVariant climateBeam)
                    return Math.Round(climateBeam.CoolingPower);

                if (Product.GetSelectedVariant() is FanCoilVariant fanCoil)
                    return Math.Round(fanCoil.CoolingPower);

                return 0;
            }
            // A climate beam instance and a climate beam variant can both be written in one call,
            // since the two checks are independent. A fan coil variant is read by the getter but
            // never written here.
            set
            {
                if (Instance is ClimateBeamInstance climateBeamInstance)
                    climateBeamInstance.CoolingPower = value;

                if (Product.GetSelectedVariant() is ClimateBeamVariant climateBeam)
                    climateBeam.CoolingPower = value;
            }
        }

        /// <summary>
        /// Same order of checks as `CoolingPower`. The instance branch returns the stored value as
        /// is, while the variant branches round it.
        /// </summary>
        public double HeatingPower
        {
            get
            {
                if (Instance is ClimateBeamInstance climateBeamGroup)
                    return climateBeamGroup.HeatingPower;

                if (Product.GetSelectedVariant() is ClimateBeamVariant climateBeam)
                    return Math.Round(climateBeam.HeatingPower);

                if (Product.GetSelectedVariant() is FanCoilVariant fanCoil)
                    return Math.Round(fanCoil.HeatingPower);

                return 0;
            }
            set
            {
                if (Instance is ClimateBeamInstance climateBeamInstance)
                    climateBeamInstance.HeatingPower = value;

                if (Product.GetSelectedVariant() is ClimateBeamVariant climateBeam)
                    climateBeam.HeatingPower = value;
            }
        }

        /// <summary>
        /// The level is the instance's Z coordinate, or the variant's `Offset` when there is no
        /// instance.
        /// </summary>
        public float HeightLevel
        {
            get
            {
                if (Instance != null)
                    return (float)Instance.Position.Z;
                else
                    return Product.GetSelectedVariant().Offset;
            }
            // `Point3D` is replaced as a whole, keeping X and Y and changing only Z. Without an
            // instance the variant's `Offset` changes instead.
            set
            {
                if (Instance != null)
                {
                    Instance.Position = new System.Windows.Media.Media3D.Point3D(Instance.Position.X, Instance.Position.Y, value);
                }

                else
                {
                    Product.GetSelectedVariant().Offset = value;
                }
            }
        }

        /// <summary>
        /// On the first read, `GetPartMinAndMaxLevel` fills both the bottom and top offsets, so
        /// reading either getter caches both. It returns 0 if the model yields no levels. A part
        /// whose real bottom offset is 0 reopens the model on every read. Example: `HeightLevel`
        /// 2.7 and bottom offset -0.2 give 2.5.
        /// </summary>
        public float BottomHeightLevel
        {
            get
            {
                if (relativeBottomLevel == 0)
                {
                    QmodelService qmodelService = new QmodelService(Product.GetModelStream(), SelectedVariant.GeometryModelParams);
                    if (qmodelService.GetPartMinAndMaxLevel(out relativeBottomLevel, out relativeTopLevel))
                        return (HeightLevel + (float)relativeBottomLevel);
                }
                else
                    return (HeightLevel + (float)relativeBottomLevel);

                return 0;
            }
        }

        /// <summary>
        /// Mirror of `BottomHeightLevel` for the top offset, sharing the same single lookup of both
        /// values.
        /// </summary>
        public float TopHeightLevel
        {
            get
            {
                if (relativeTopLevel == 0)
                {
                    QmodelService qmodelService = new QmodelService(Product.GetModelStream(), SelectedVariant.GeometryModelParams);
                    if (qmodelService.GetPartMinAndMaxLevel(out relativeBottomLevel, out relativeTopLevel))
                        return (HeightLevel + (float)relativeTopLevel);
                }
                else
                    return (HeightLevel + (float)relativeTopLevel);

                return 0;
            }
        }

        /// <summary>
        /// Opens the geometry model on every read and uses only the first ventilation port's Z. The
        /// offset is stored so `SetHeightLevel` can work back from a connection level. With no
        /// ports it returns 0 and keeps the previous offset.
        /// </summary>
        public float ConnectionHeightLevel
        {
            get
            {
                QmodelService qmodelService = new QmodelService(Product.GetModelStream(), SelectedVariant.GeometryModelParams);

                List<ConnectionPort> ports = qmodelService.GetVentilationConnectionPorts();
                if (ports.Count > 0)
                {
                    relativeConnectionLevel = ports[0].Position.Z;
                    return HeightLevel + (float)relativeConnectionLevel;
                }
                else
                {
                    return 0;
                }
            }
        }

        public List<BelviLixProjectSystem> Systems { get; set; }

        public List<BelviLixProjectSystem> PreSelectedSystems { get; set; }

        public List<BelviLixProjectSystem> PipingSystems { get; set; } = new List<BelviLixProjectSystem>();

        public List<BelviLixProjectSystem> DrainageSystems { get; set; } = new List<BelviLixProjectSystem>();

        /// <summary>
        /// Collects the project systems a ventilation product can join, ordered by type: undefined
        /// systems first, then those of the types its class adds. Dampers and silencers skip
        /// `Systems` and get a single placeholder. Example: class "dExtractType" yields all
        /// undefined systems followed by all return air systems.
        /// </summary>
        public List<BelviLixProjectSystem> SystemsByType
        {
            get
            {
                bool hasCoolingAndHeatingSystems = false;
                List<MagiDefines.EWA_SystemType> types = new List<MagiDefines.EWA_SystemType>();
                types.Add(MagiDefines.EWA_SystemType.EWA_SYSTEM_UNDEFINED);

                // An unlisted class adds no type, so only undefined systems are returned.
                switch (Product.Class)
                {
                    case "dSupplyType":
                        types.Add(MagiDefines.EWA_SystemType.EWA_SYSTEM_DristrAir);
                        break;
                    case "dExtractType":
                        types.Add(MagiDefines.EWA_SystemType.EWA_SYSTEM_ReturnAir);
                        break;
                    case "dExhaustType":
                        types.Add(MagiDefines.EWA_SystemType.EWA_SYSTEM_ExhaustAir);
                        break;
                    case "dOutdoorType":
                        types.Add(MagiDefines.EWA_SystemType.EWA_SYSTEM_OutdoorAir);
                        break;
                    // Cooling beams and fan coils get air systems only when they carry air
                    // dimension data. For a cooling beam, both supply and return air are allowed,
                    // and a placeholder is appended at the end.
                    case "CoolingBeamType":
                        if (Product.AirDeviceDimData != null)
                        {
                            types.Add(MagiDefines.EWA_SystemType.EWA_SYSTEM_DristrAir);
                            types.Add(MagiDefines.EWA_SystemType.EWA_SYSTEM_ReturnAir);
                            hasCoolingAndHeatingSystems = true;
                        }
                        break;
                    case "FancoilUnitType":
                        if (Product.AirDeviceDimData != null)
                        {
                            types.Add(MagiDefines.EWA_SystemType.EWA_SYSTEM_DristrAir);
                        }
                        break;
                    case "dFireDamperType":
                    case "dFlowDamperType":
                    case "dSilencerType":
                        // Returned immediately, so no system from `Systems` is offered for these
                        // classes.
                        List<BelviLixProjectSystem> damperSystems = new List<BelviLixProjectSystem>();
                        BelviLixProjectSystem dummySystem = BelviLixProjectSystem.DummySystem("", MagiDefines.EWA_SystemType.EWA_SYSTEM_UNDEFINED, Utils.PipeSystemType.ductType);
                        damperSystems.Add(dummySystem);

                        return damperSystems;
                }

                List<BelviLixProjectSystem> systemsByType = new List<BelviLixProjectSystem>();
                foreach (var systemType in types)
                {
                    systemsByType.AddRange(Systems.FindAll(sys => sys.SystemTypeID == systemType));
                }
                if (hasCoolingAndHeatingSystems)
                {
                    systemsByType.Add(BelviLixProjectSystem.DummySystem("", MagiDefines.EWA_SystemType.EWA_SYSTEM_UNDEFINED, Utils.PipeSystemType.ductType));
                }
                return systemsByType;
            }
        }

        /// <summary>
        /// Both follow the rounded power getters, so a variant with cooling power 0.4 rounds to 0
        /// and does not count as a cooling device.
        /// </summary>
        public bool IsCoolingDevice => CoolingPower > 0;
        public bool IsHeatingDevice => HeatingPower > 0;

        /// <summary>
        /// True only for a fan coil product whose selected variant is a fan coil variant with the
        /// cooling feature.
        /// </summary>
        public bool HasDrainage
        {
            get
            {
                if (!(Product is FanCoil))
                    return false;

                if (!(Product.GetSelectedVariant() is FanCoilVariant fanCoil))
                    return false;

                return fanCoil.HasCoolingFeature();
            }
        }

        /// <summary>
        /// A placed instance keeps its position here; only catalogue products take a height level
        /// edit.
        /// </summary>
        public bool HeightLevelReadOnly { get { return (Instance != null); } }

        /// <summary>
        /// Looks the stored system ID up in `Systems`; a missing ID or no match gives null.
        /// </summary>
        public BelviLixProjectSystem SelectedSystem
        {
            get
            {
                if (Instance != null)
                {
                    if (Instance.SystemId == null)
                        return null;
                    return Systems.Find(system => system.ID == Instance.SystemId);
                }
                else
                {
                    var systemId = Product.GetSelectedVariant().SystemId;
                    if (!String.IsNullOrEmpty(systemId))
                        return Systems.Find(system => system.ID == systemId);
                    else
                        return null;
                }
            }
            // Null is ignored, so the selection cannot be cleared through this setter and a failed
            // lookup in `SetPreSelectedSystems` leaves the previous ID in place.
            set
            {
                if (value != null)
                {
                    if (Instance != null)
                    {
                        Instance.SystemId = value.ID;
                    }

                    else
                    {
                        Product.GetSelectedVariant().SystemId = value.ID;
                    }
                    NotifyPropertyChanged(nameof(SelectedSystem));
                }
            }
        }

        /// <summary>
        /// A bound instance only has pipe systems when it is a climate beam instance; any other
        /// instance yields null. Without an instance the value comes from the selected variant
        /// through `GetSelectedPipeSystem`.
        /// </summary>
        public BelviLixProjectSystem SelectedCoolingSystem
        {
            get
            {
                if (Instance != null)
                {
                    if (Instance is ClimateBeamInstance climateBeam)
                        return climateBeam.CoolingSystem;
                    else
                        return null;
                }
                else
                    return GetSelectedPipeSystem(MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemSupplyDist, true);
            }
            // Any case other than a climate beam instance, including an instance of another type,
            // writes to the selected variant. The property is notified even when nothing was
            // stored.
            set
            {
                if (Instance is ClimateBeamInstance climateBeam)
                    climateBeam.CoolingSystem = value;

                else
                    SetSelectedPipeSystem(value, MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemSupplyDist, true);

                NotifyPropertyChanged(nameof(SelectedCoolingSystem));
            }
        }

        public BelviLixProjectSystem SelectedCoolingRetSystem
        {
            get
            {
                if (Instance != null)
                {
                    if (Instance is ClimateBeamInstance climateBeam)
                        return climateBeam.CoolinRetSystem;
                    else
                        return null;
                }
                else
                    return GetSelectedPipeSystem(MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemReturnDist, true);
            }
            set
            {
                if (Instance is ClimateBeamInstance climateBeam)
                    climateBeam.CoolinRetSystem = value;

                else
                    SetSelectedPipeSystem(value, MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemReturnDist, true);

                NotifyPropertyChanged(nameof(SelectedCoolingRetSystem));
            }
        }

        public BelviLixProjectSystem SelectedHeatingSystem
        {
            get
            {
                if (Instance != null)
                {
                    if (Instance is ClimateBeamInstance climateBeam)
                        return climateBeam.HeatingSystem;
                    else
                        return null;
                }
                else
                    return GetSelectedPipeSystem(MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemSupplyDist, false);
            }
            set
            {
                if (Instance is ClimateBeamInstance climateBeam)
                    climateBeam.HeatingSystem = value;

                else
                    SetSelectedPipeSystem(value, MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemSupplyDist, false);

                NotifyPropertyChanged(nameof(SelectedHeatingSystem));
            }
        }

        public BelviLixProjectSystem SelectedHeatingRetSystem
        {
            get
            {
                if (Instance != null)
                {
                    if (Instance is ClimateBeamInstance climateBeam)
                        return climateBeam.HeatingRetSystem;
                    else
                        return null;
                }
                else
                    return GetSelectedPipeSystem(MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemReturnDist, false);
            }
            set
            {
                if (Instance is ClimateBeamInstance climateBeam)
                    climateBeam.HeatingRetSystem = value;

                else
                    SetSelectedPipeSystem(value, MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemReturnDist, false);

                NotifyPropertyChanged(nameof(SelectedHeatingRetSystem));
            }
        }

        /// <summary>
        /// Always stored on the selected variant and resolved against `DrainageSystems`, whether or
        /// not an instance is bound. Setting null is ignored.
        /// </summary>
        public BelviLixProjectSystem SelectedDrainageSystem
        {
            get
            {
                var systemId = Product.GetSelectedVariant().DrainageSystemId;
                if (!String.IsNullOrEmpty(systemId))
                    return DrainageSystems.Find(system => system.ID == systemId);
                else
                    return null;
            }
            set
            {
                if (value != null)
                {
                    Product.GetSelectedVariant().DrainageSystemId = value.ID;
                    NotifyPropertyChanged(nameof(SelectedDrainageSystem));
                }
            }
        }

        /// <summary>
        /// Set to true by `GetSelectedSystem` when the matching pipe system came from
        /// `PreSelectedSystems`; they are never reset to false in this class.
        /// </summary>
        public bool CoolingSystemSelectionLocked { get; set; }
        public bool HeatingSystemSelectionLocked { get; set; }
        public bool CoolingReturnSystemSelectionLocked { get; set; }
        public bool HeatingReturnSystemSelectionLocked { get; set; }

        /// <summary>
        /// Cooling beams never offer symbol choice. Other products follow `AllowSymbolSelection`,
        /// and for a placed instance only while it is being newly created.
        /// </summary>
        public bool SymbolButtonEnabled
        {
            get
            {
                if (Product.Class == "CoolingBeamType")
                    return false;

                if (Instance == null)
                    return Product.AllowSymbolSelection;

                return (Product.AllowSymbolSelection && Instance.Operation == ProductInstance.OperationType.New);
            }
        }

        /// <summary>
        /// Only the four air terminal classes and cooling beams take an airflow arrow, under the
        /// same instance rule as the symbol button.
        /// </summary>
        public bool ArrowSymbolSupported
        {
            get
            {
                if (Product.Class == "dSupplyType" ||
                    Product.Class == "dExtractType" ||
                    Product.Class == "dExhaustType" ||
                    Product.Class == "dOutdoorType" ||
                    Product.Class == "CoolingBeamType")
                {
                    if (Instance == null)
                        return Product.AllowSymbolSelection;

                    return (Product.AllowSymbolSelection && Instance.Operation == ProductInstance.OperationType.New);
                }
                return false;
            }
        }

        /// <summary>
        /// The symbol is stored on the product, and the setter copies it to the products of all
        /// models sharing this instance's `FamilyId`.
        /// </summary>
        public string SymbolId
        {
            get
            {
                return Product.SymbolId;
            }
            set
            {
                Product.SymbolId = value;
                if (AllProductsModels != null)
                {
                    AllProductsModels.FindAll(model => model.Instance.FamilyId == Instance.FamilyId).ForEach(prod =>
                    {
                        prod.Product.SymbolId = value;
                    });
                }
            }
        }

        public string Symbol2dRfaFilename
        {
            get
            {
                return Product.Symbol2dRfaFilename;
            }
            set
            {
                Product.Symbol2dRfaFilename = value;
                if (AllProductsModels != null)
                {
                    AllProductsModels.FindAll(model => model.Instance.FamilyId == Instance.FamilyId).ForEach(prod =>
                    {
                        prod.Product.Symbol2dRfaFilename = value;
                    });
                }
            }
        }

        public string SymboSeriesId
        {
            get
            {
                return Product.SymbolSeriesId;
            }
            set
            {
                Product.SymbolSeriesId = value;
                if (AllProductsModels != null)
                {
                    AllProductsModels.FindAll(model => model.Instance.FamilyId == Instance.FamilyId).ForEach(prod =>
                    {
                        prod.Product.SymbolSeriesId = value;
                    });
                }
            }
        }

        public string AirflowArrowSymbolId
        {
            get
            {
                return Product.AirflowArrowSymbolId;
            }

            set
            {
                Product.AirflowArrowSymbolId = value;
                // Unlike the other symbol setters, this one copies to the family only when the
                // shared list holds more than one model.
                if (AllProductsModels != null && AllProductsModels.Count > 1)
                {
                    AllProductsModels.FindAll(model => model.Instance.FamilyId == Instance.FamilyId).ForEach(prod =>
                    {
                        prod.Product.AirflowArrowSymbolId = value;
                    });
                }
            }
        }

        public BitmapImage SymbolImage
        {
            get { return symbolImage; }

            // Writes the other models' backing fields directly, so they get the image without a
            // change notification.
            set
            {
                symbolImage = value;
                if (AllProductsModels != null)
                {
                    AllProductsModels.FindAll(model => model.Instance.FamilyId == Instance.FamilyId).ForEach(prod =>
                    {
                        prod.symbolImage = value;
                    });
                }
            }
        }

        public BitmapImage AirflowArrowImage
        {
            get { return airflowArrowImage; }

            set
            {
                airflowArrowImage = value;
                if (AllProductsModels != null)
                {
                    AllProductsModels.FindAll(model => model.Instance.FamilyId == Instance.FamilyId).ForEach(prod =>
                    {
                        prod.airflowArrowImage = value;
                    });
                }
            }
        }

        /// <summary>
        /// Pass-through to the product with no copying to other family members.
        /// </summary>
        public byte[] SymbolModelData
        {
            get
            {
                return Product.SymbolModelData;
            }

            set
            {
                Product.SymbolModelData = value;
            }
        }

        public int SymbolSize
        {
            get
            {
                return Product.SymbolSize;
            }

            set
            {
                Product.SymbolSize = value;
            }
        }

        public string ClassName
        {
            get
            {
                return Product.Class;
            }
        }

        /// <summary>
        /// Null when there is no instance.
        /// </summary>
        public string Mark => Instance?.Mark;

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts a level given for the bottom, top or connection of the part into the stored
        /// `HeightLevel` by subtracting the cached offset. The offsets are only filled by reading
        /// the matching getter first; unread offsets are 0, so the level is stored unchanged. An
        /// unknown `basedOnLevel` name changes nothing. Example: bottom level 2.5 with bottom
        /// offset -0.2 stores 2.7.
        /// </summary>
        public void SetHeightLevel(double level, string basedOnLevel)
        {
            switch (basedOnLevel)
            {
                case "BottomHeightLevel":
                    HeightLevel = (float)(level - relativeBottomLevel);
                    break;
                case "TopHeightLevel":
                    HeightLevel = (float)(level - relativeTopLevel);
                    break;
                case "ConnectionHeightLevel":
                    HeightLevel = (float)(level - relativeConnectionLevel);
                    break;
            }
        }

        /// <summary>
        /// Fills the system selections in order: the air system, then cooling supply and return,
        /// then heating supply and return. Return pipes are skipped in AutoCAD. When modifying an
        /// instance, each selection is looked up by the ID already stored on it; for new instances
        /// or catalogue products `GetSelectedSystem` chooses, which may lock the field. Operations
        /// other than Modify and New leave the pipe selections untouched.
        /// </summary>
        public void SetPreSelectedSystems()
        {
            if (Instance != null && Instance.Operation == ProductInstance.OperationType.Modify)
            {
                // `SystemsByType` limits the restored system to those valid for the product's
                // class; if the stored ID is not among them, the null result is ignored by the
                // setter.
                SelectedSystem = SystemsByType.Find(sys => sys.ID == (Instance as AirDeviceInstance).SystemId);
            }
            else
            {
                SelectedSystem = GetSelectedSystem(SystemsByType);
            }

            // `IsCoolingDevice` and `IsHeatingDevice` depend on power values, so a device with
            // zero cooling or heating power gets no system of that kind.
            if (IsCoolingDevice)
            {
                if (Instance != null && Instance.Operation == ProductInstance.OperationType.Modify)
                {
                    SelectedCoolingSystem = ViewModel.CoolingSystems.Find(sys => sys.ID == (Instance as ClimateBeamInstance).CoolingSystem?.ID);
                }
                else if (Instance == null || Instance.Operation == ProductInstance.OperationType.New)
                {
                    SelectedCoolingSystem = GetSelectedSystem(ViewModel.CoolingSystems, PluginSystemTypes.CoolingSupply);
                }
            }
            if (IsCoolingDevice && !IsAutoCad)
            {
                if (Instance != null && Instance.Operation == ProductInstance.OperationType.Modify)
                {
                    SelectedCoolingRetSystem = ViewModel.ReturnCoolingSystems.Find(sys => sys.ID == (Instance as ClimateBeamInstance).CoolinRetSystem?.ID);
                }
                else if (Instance == null || Instance.Operation == ProductInstance.OperationType.New)
                {
                    SelectedCoolingRetSystem = GetSelectedSystem(ViewModel.ReturnCoolingSystems, PluginSystemTypes.CoolingReturn);
                }
            }


            if (IsHeatingDevice)
            {
                if (Instance != null && Instance.Operation == ProductInstance.OperationType.Modify)
                {
                    SelectedHeatingSystem = ViewModel.HeatingSystems.Find(sys => sys.ID == (Instance as ClimateBeamInstance).HeatingSystem?.ID);
                }
                else if (Instance == null || Instance.Operation == ProductInstance.OperationType.New)
                {
                    SelectedHeatingSystem = GetSelectedSystem(ViewModel.HeatingSystems, PluginSystemTypes.HeatingSupply);
                }

            }
            if (IsHeatingDevice && !IsAutoCad)
            {
                if (Instance != null && Instance.Operation == ProductInstance.OperationType.Modify)
                {
                    SelectedHeatingRetSystem = ViewModel.ReturnHeatingSystems.Find(sys => sys.ID == (Instance as ClimateBeamInstance).HeatingRetSystem?.ID);
                }
                else if (Instance == null || Instance.Operation == ProductInstance.OperationType.New)
                {
                    SelectedHeatingRetSystem = GetSelectedSystem(ViewModel.ReturnHeatingSystems, PluginSystemTypes.HeatingReturn);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tells whether ventilation system selection applies. Air terminals, cooling beams and fan
        /// coils need air dimension data; dampers and silencers never take one. Fans do unless they
        /// serve a single system, and any other class does not.
        /// </summary>
        internal bool EnableVentilationSystems()
        {
            switch (Product.Class)
            {
                case "dSupplyType":
                case "dExtractType":
                case "dExhaustType":
                case "dOutdoorType":
                case "CoolingBeamType":
                case "FancoilUnitType":
                    {
                        if (Product.AirDeviceDimData == null)
                            return false;
                        return true;
                    }
                case "dFireDamperType":
                case "dFlowDamperType":
                case "dSilencerType":
                    {
                        return false;
                    }
                case "dFanType":
                    return !Product.IsFanForOneSystem();
                default: return false;
            }

        }

        /// <summary>
        /// Picks the default system from `systems`, preferring one named in `PreSelectedSystems`.
        /// For duct systems any preselected match counts; for pipe types the preselected entry must
        /// also have the requested plugin type, and a match locks that pipe field.
        /// </summary>
        private BelviLixProjectSystem GetSelectedSystem(List<BelviLixProjectSystem> systems, PluginSystemTypes sysType = PluginSystemTypes.DuctSystem)
        {
            // Without preselections, only AutoCAD or duct selection takes the first system; pipe
            // systems outside AutoCAD are left empty.
            if (PreSelectedSystems == null)
            {
                if (IsAutoCad || sysType == PluginSystemTypes.DuctSystem)
                {
                    return systems.Count > 0 ? systems.First() : null;
                }
                return null;
            }

            // Outer loop over `systems`, so the first candidate in list order that matches any
            // preselection wins. Example: systems [A, B] with preselected B of type cooling supply
            // returns B and locks cooling for `CoolingSupply`. For `HeatingSupply` nothing matches
            // and A is returned with no lock.
            foreach (var system in systems)
            {
                foreach (var preSelectedSystem in PreSelectedSystems)
                {
                    if (preSelectedSystem != null && system.ID == preSelectedSystem.ID)
                    {
                        if (sysType == PluginSystemTypes.DuctSystem || preSelectedSystem.PluginSystemType == sysType)
                        {
                            if (sysType == PluginSystemTypes.CoolingSupply)
                            {
                                CoolingSystemSelectionLocked = true;
                            }
                            else if (sysType == PluginSystemTypes.CoolingReturn)
                            {
                                CoolingReturnSystemSelectionLocked = true;
                            }
                            else if (sysType == PluginSystemTypes.HeatingSupply)
                            {
                                HeatingSystemSelectionLocked = true;
                            }
                            else if (sysType == PluginSystemTypes.HeatingReturn)
                            {
                                HeatingReturnSystemSelectionLocked = true;
                            }
                            return system;
                        }
                    }
                }
            }
            // With preselections present but no match, the first system is used for every type,
            // regardless of AutoCAD.
            return systems?.Count > 0 ? systems.First() : null;
        }

        /// <summary>
        /// Maps a supply or return type plus the cooling flag to the matching system on a climate
        /// beam or fan coil variant; the climate beam is checked first. Any other variant or type
        /// gives null.
        /// </summary>
        private BelviLixProjectSystem GetSelectedPipeSystem(MagiDefines.EWA_SystemType sysType, bool cooling)
        {
            if (Product.GetSelectedVariant() is ClimateBeamVariant climateBeam)
            {
                switch (sysType)
                {
                    case MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemSupplyDist:
                        return cooling ? climateBeam.CoolingSystem : climateBeam.HeatingSystem;
                    case MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemReturnDist:
                        return cooling ? climateBeam.CoolingRetSystem : climateBeam.HeatingRetSystem;
                }
            }
            if (Product.GetSelectedVariant() is FanCoilVariant fanCoil)
            {
                switch (sysType)
                {
                    case MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemSupplyDist:
                        return cooling ? fanCoil.CoolingSupplySystem : fanCoil.HeatingSupplySystem;
                    case MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemReturnDist:
                        return cooling ? fanCoil.CoolingReturnSystem : fanCoil.HeatingReturnSystem;
                }
            }
            return null;
        }

        /// <summary>
        /// Mirror of `GetSelectedPipeSystem`: it stores on the same variant property that the
        /// getter reads, and does nothing for other variants or types.
        /// </summary>
        private void SetSelectedPipeSystem(BelviLixProjectSystem system, MagiDefines.EWA_SystemType sysType, bool cooling)
        {
            if (Product.GetSelectedVariant() is ClimateBeamVariant climateBeam)
            {
                switch (sysType)
                {
                    case MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemSupplyDist:
                        if (cooling)
                            climateBeam.CoolingSystem = system;
                        else
                            climateBeam.HeatingSystem = system;
                        break;
                    case MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemReturnDist:
                        if (cooling)
                            climateBeam.CoolingRetSystem = system;
                        else
                            climateBeam.HeatingRetSystem = system;
                        break;
                }
            }
            if (Product.GetSelectedVariant() is FanCoilVariant fanCoil)
            {
                switch (sysType)
                {
                    case MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemSupplyDist:
                        if (cooling)
                            fanCoil.CoolingSupplySystem = system;
                        else
                            fanCoil.HeatingSupplySystem = system;
                        break;
                    case MagiDefines.EWA_SystemType.EWA_SYSTEM_PIPE_SystemReturnDist:
                        if (cooling)
                            fanCoil.CoolingReturnSystem = system;
                        else
                            fanCoil.HeatingReturnSystem = system;
                        break;
                }
            }
        }

        #endregion
    }
}
