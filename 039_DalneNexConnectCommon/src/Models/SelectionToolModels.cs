/*
 * Data models of selection-tool products placed in a drawing: a base holding the drawing position,
 * direction, normal and object handle, kitchen hoods with their devices and chosen systems,
 * ventilation ceiling products, and duct air flows and pressure drops. The JsonIgnore marks keep
 * drawing-specific values and linked objects out of the JSON made from these models. A hood read
 * back from JSON therefore has no position or handle until the drawing code sets them.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using BelviLix.Plugins;
using Newtonsoft.Json;
using RenriRix.Data;

namespace DalneNex.Connect.Common.Models
{
    /// <summary>A product placed from the selection tool: where it stands in the drawing and its object.</summary>
    public class SelectionToolProduct
    {
        /// <summary>
        /// The placement members are not serialized, so a product file written by ExportProduct
        /// carries none of them.
        /// </summary>
        [JsonIgnore]
        public Point3D Position { get; set; }

        [JsonIgnore]
        public Vector3D Direction { get; set; }

        [JsonIgnore]
        public Vector3D Normal { get; set; }

        [JsonIgnore]
        public string ObjectHandle { get; set; }
    }

    public enum HoodDeviceType
    {
        HoodExtract,
        HoodSupply
    }

    /// <summary>A kitchen hood with its devices, stored as JSON on the inserted hood.</summary>
    public class KitchenHood : SelectionToolProduct
    {
        public enum eInsertionPoint
        {
            Middle,
            RightBack
        }

        public enum eInstallationType
        {
            WallInstallation,
            IslandInstallation
        }

        public eInsertionPoint InsertionPoint { get; set; }

        public eInstallationType InstallationType { get; set; }

        public double Width { get; set; }

        public double TopLevelOfTheHood { get; set; }

        public string HoodTextFormat { get; set; }

        public string UserCode { get; set; }

        public double ExtractAirflow { get; set; }

        public double SupplyAirflow { get; set; }

        public bool IncludesSupplyDevice { get; set; }

        /// <summary>
        /// Starts as an empty list, so a hood whose JSON has no Devices entry still has a non-null
        /// list; when the entry is there, Newtonsoft fills this existing list.
        /// </summary>
        public List<HoodDevice> Devices { get; set; } = new List<HoodDevice>();

        /// <summary>
        /// Unlike the placement members, the chosen systems are written to the hood's JSON; when
        /// one comes back null, WithSystems in ProductSelectionBase fills it with the project's
        /// first system of that type.
        /// </summary>
        public BelviLixProjectSystem SelectedExtractSystem { get; set; }

        public BelviLixProjectSystem SelectedSupplySystem { get; set; }
    }

    public enum CeilingProductType
    {
        ExtractDevice,
        SystemPre,
        SystemPost,
        Ozonator
    }

    /// <summary>A product of a ventilation ceiling group, read from its selection tool data.</summary>
    public class VentilationCeilingProduct : SelectionToolProduct
    {
        /// <summary>
        /// The selection tool data, the sibling products and the system are kept out of the JSON;
        /// only the plain values below are stored.
        /// </summary>
        [JsonIgnore]
        public ProductDataSet SelectionToolProductDatas { get; set; }

        public string ModuleName { get; set; }

        public double Airflow { get; set; }

        public double Width { get; set; }

        public double Length { get; set; }

        public double Height { get; set; }

        public CeilingProductType ProductType { get; set; }

        public string InfoText { get; set; }

        public string ClassName { get; set; }

        public string ManufacturerName { get; set; }

        public string QmodelParams { get; set; }

        public string UserCode { get; set; }

        public bool CreateInfoText { get; set; }

        [JsonIgnore]
        public List<VentilationCeilingProduct> SiblingProducts { get; set; }

        [JsonIgnore]
        public BelviLixProjectSystem System { get; set; }
    }

    /// <summary>Air flows and pressure drops read from the ducts of an air handling unit.</summary>
    public class DuctValues
    {
        public double SupplyAirflow { get; set; }

        public double SupplyPressureDrop { get; set; }

        public double ExtractAirflow { get; set; }

        public double ExtractPressureDrop { get; set; }

        public double OutdoorPressureDrop { get; set; }

        public double ExhaustPressureDrop { get; set; }
    }

    public static class DeviceGroupMeasure
    {
        /// <summary>
        /// HoodAndEHU is the kind GetKitchenDeviceGroupArea uses when no group kind is passed.
        /// </summary>
        public enum DeviceGroupType
        {
            HoodAndEHU,
            AreaWithoutHood
        }
    }
}
