/*
 * Carries the context sent with cloud product searches and operations, including user hash,
 * feature key, application, discipline and class filters, unit choices, operation data and dataset
 * info. It serves as both the search arguments and the common arguments interface. Some values are
 * kept as typed properties ignored by JSON and exposed through nullable int surrogates that drop
 * zero. Computed flags report whether operation data or dataset info are present. Other members
 * hold local settings that are never serialized.
 */
using RenriRix.Data.Cloud;
using RenriRix.Extensions;
using RenriRix.Interfaces;
using MagiQpdSrv;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace RenriRix.Data
{
  public class ZenbeRixionInfo : IMagiCloudSearchProductsArgs, IMagiCloudCommonArgs
  {
    #region JSON IPropertys
    [JsonProperty("useridhash")]
    public string UserIdHash { get; set; }
    [JsonIgnore]
    public string LandingPageUrl { get; set; }
    [JsonIgnore]
    public string LandingPageKey { get; set; }
    [JsonProperty("featurekey")]
    public string FeatureKey { get; set; }
    [JsonIgnore]
    public string Application { get; set; }
    [JsonIgnore]
    public string SubPage { get; set; }
    [JsonProperty("app")]
    public ApplicationInfo ApplicationInfo { get; set; }
    [JsonProperty("appver", NullValueHandling = NullValueHandling.Ignore)]
    public string AppVersion { get; set; }

    [JsonProperty("discipline", NullValueHandling = NullValueHandling.Ignore)]
    public int? DisciplineSerialization
    {
      // Values of 0 or below become null, and NullValueHandling then drops the "discipline" key.
      // For example, a discipline with value 3 writes 3, while the default 0 writes nothing.
      get
      {
        var ret = (int)Discipline;
        return ret > 0 ? ret : null;
      }
      set
      {
        // A missing or null value resets Discipline to 0. Any other value, including a negative
        // one, is cast unchanged.
        Discipline = (disciplineId)(value ?? 0);
      }
    }
    [JsonIgnore]
    public disciplineId Discipline { get; set; }
    [JsonProperty("disciplines", NullValueHandling = NullValueHandling.Ignore)]
    public List<disciplineId> Disciplines { get; set; }
    [JsonProperty("class", NullValueHandling = NullValueHandling.Ignore)]
    public int? PartClassSerialization
    {
      // Uses the same rule as DisciplineSerialization: a class of 0 or below is written as null
      // and so omitted.
      get
      {
        var ret = (int)PartClass;
        return ret > 0 ? ret : null;
      }
      set
      {
        // For null input, "value > 0" is false, so null, zero and negative numbers all store 0.
        // Only positive numbers are cast through.
        PartClass = (partClassId)(value > 0 ? value.Value : 0);
      }
    }

    [JsonIgnore]
    public partClassId PartClass { get; set; }
    [JsonProperty("classes", NullValueHandling = NullValueHandling.Ignore)]
    public List<partClassId> PartClasses { get; set; }
    [JsonProperty("area", NullValueHandling = NullValueHandling.Ignore)]
    public string MarketArea { get; set; }
    [JsonProperty("lang", NullValueHandling = NullValueHandling.Ignore)]
    public string Language { get; set; }
    [JsonProperty("pluginver", NullValueHandling = NullValueHandling.Ignore)]
    public string PluginVersion { get; set; }
    [JsonProperty("ctrlver")]
    public string ControllerVersion { get; set; }
    [JsonProperty("platform")]
    public string Platform { get; set; }
    [JsonIgnore]
    public bool CreateFamilyDatabase { get; set; }
    [JsonIgnore]
    public bool CreateSizeDatabase { get; set; }
    [JsonProperty("ventilationunits", NullValueHandling = NullValueHandling.Ignore)]
    public PresentationUnits VentilationUnits { get; set; }
    /// <summary>
    /// The explicit interface members hand the concrete unit objects to callers that use only the
    /// search-args interface. VentilationUnits, PipingUnits and RadiatorUnits work the same way.
    /// </summary>
    IPresentationUnits IMagiCloudSearchProductsArgs.VentilationUnits => VentilationUnits;
    [JsonProperty("pipingunits", NullValueHandling = NullValueHandling.Ignore)]
    public PresentationUnits PipingUnits { get; set; }
    IPresentationUnits IMagiCloudSearchProductsArgs.PipingUnits => PipingUnits;
    [JsonProperty("radiatorunits", NullValueHandling = NullValueHandling.Ignore)]
    public RadiatorPresentationUnits RadiatorUnits { get; set; }
    IRadiatorPresentationUnits IMagiCloudSearchProductsArgs.RadiatorUnits => RadiatorUnits;
    [JsonProperty("manufacturer", NullValueHandling = NullValueHandling.Ignore)]
    public string ManufacturerFilter { get; set; }
    [JsonProperty("token", NullValueHandling = NullValueHandling.Ignore)]
    public string Token { get; set; }
    /// <summary>
    /// Indicates if operation data should be included to cloud calls.
    /// </summary>
    [JsonProperty("hasopdata")]
    public bool HasOperationData => OperationData != null;
    [JsonProperty("opname", NullValueHandling = NullValueHandling.Ignore)]
    public string OperationName { get; set; }
    [JsonIgnore]
    public object OperationData { get; set; }

    /// <summary>
    /// False when DatasetInfo is null. Otherwise it passes on that object's own flag, and the
    /// object itself is not serialized.
    /// </summary>
    [JsonProperty("hasdatasetinfo")]
    public bool HasDatasetInfoAvailable { get { return DatasetInfo != null && DatasetInfo.HasDatasetInfoAvailable; } }
    [JsonIgnore]
    public BelviLixDatasetInfo DatasetInfo { get; set; }

    IMagiCloudBelviLixDatasetInfo IMagiCloudSearchProductsArgs.DatasetInfo => DatasetInfo;

    /// <summary>
    /// Optional data to post. If one is added the others are not added. Should be used by data instead.
    /// </summary>
    [JsonIgnore]
    public List<PostData> PostDatas { get; set; }

    /// <summary>
    /// Indicates if the information needed to search for a product is set or not.
    /// If custom is 'true' the information should not be auto-inserted and instead send to the plugin for manual handling.
    /// </summary>
    [JsonIgnore]
    public bool IsCustom { get; set; }

    /// <summary>
    /// Used to display message box about multiple inserts.
    /// </summary>
    [JsonIgnore]
    public bool AllowMultiInsert { get; set; }

    /// <summary>
    /// Used only in case of 'SwitchProduct'
    /// </summary>
    [JsonProperty("switchedfrom", NullValueHandling = NullValueHandling.Ignore)]
    public OperationSwitchInfo SwitchedFrom { get; set; }
    #endregion

    #region Constructors
    /// <summary>
    /// Family database creation is on and size database creation is off by default. A zero
    /// discipline and class mean both are omitted from JSON until set.
    /// </summary>
    public ZenbeRixionInfo()
    {
      this.CreateFamilyDatabase = true;
      this.CreateSizeDatabase = false;

      this.Discipline = 0;
      this.PartClass = 0;
    }
    #endregion
  }
  #region JSON Objects
  public class PresentationUnits : IPresentationUnits
  {
    #region JSON IPropertys
    /// <summary>
    /// The public field is ignored by JSON, so the value is written only once, through QvUnit as
    /// "qv", and field and property always hold the same value.
    /// </summary>
    [JsonIgnore]
    public unitId qvUnit;

    [JsonProperty("qv")]
    public unitId QvUnit
    {
      get
      {
        return qvUnit;
      }
      set
      {
        this.qvUnit = value;
      }
    }

    [JsonProperty("dp")]
    public unitId DpUnit { get; set; }

    /// <summary>
    /// Use the same value as qv. We do not have a selector currently.
    /// </summary>
    [JsonProperty("ve")]
    public unitId VeUnit { get; set; }
    #endregion
  }

  public class RadiatorPresentationUnits : IRadiatorPresentationUnits
  {
    #region JSON IPropertys
    [JsonProperty("mass")]
    public unitId MassUnit { get; set; }

    [JsonProperty("power")]
    public unitId PowerUnit { get; set; }

    [JsonProperty("temp")]
    public unitId TempUnit { get; set; }

    [JsonProperty("vol")]
    public unitId VolUnit { get; set; }
    #endregion
  }
  #endregion
}
