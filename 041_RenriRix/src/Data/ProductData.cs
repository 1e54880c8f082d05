/*
 * Holds one product's insert request and its result. Cloud references, RFA references and
 * in-memory QPD/RFA/MRV streams decide which insert path InsertType picks. The InsertState setter
 * raises a Changing event, stores the new state, clears the user message and raises a Changed
 * event, all under one lock. When VariantIDs is filled, the per-variant states drive the inserted
 * and remaining counts and the first/last variant checks. When VariantIDs is null, the product's
 * own InsertState stands in as a single variant.
 */
using RenriRix.Attributes;
using RenriRix.Data.Additional;
using RenriRix.Data.Cloud;
using RenriRix.Enums;
using RenriRix.Events;
using RenriRix.Extensions;
using RenriRix.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenriRix.Data
{
  public class ProductData : ProductDataCloud, IProductData
  {
    #region Constructors
    public ProductData() : base() { }
    #endregion

    #region JSON Properties
    /// <summary>
    /// Always use the one that is defined for the platform, was set if init, or with the 
    /// SetDiscipline() Extension method that exists.
    /// </summary>
    [JsonProperty("DisciplineId", NullValueHandling = NullValueHandling.Ignore)]
    public uint DisciplineID { get; set; }
    
    /// <summary>
    /// Maps each variant id to its own insert state. When null, the product is treated as one
    /// variant whose state is InsertState.
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, InsertState> VariantIDs { get; set; }
    [JsonIgnore]
    public int VariantsInserted
    {
      // Counts the completed variant states. With a null dictionary it returns 1 if the product's
      // own state is completed, otherwise 0. For example, three variants with one completed give
      // 1.
      get
      {
        return VariantIDs?
          .Values
          .Count(vis => vis.IsCompleted()) ?? (InsertState.IsCompleted() ? 1 : 0);
      }
    }
    public int VariantsToBeInserted
    {
      // Mirror of VariantsInserted that counts states not yet completed. For three variants with
      // one completed it gives 2. With a null dictionary it returns 1 until InsertState completes.
      get
      {
        return VariantIDs?
          .Values
          .Count(vis => !vis.IsCompleted()) ?? (!InsertState.IsCompleted() ? 1 : 0);
      }
    }

    /// <summary>
    /// True for a single variant or none, or before any variant has completed. With three variants
    /// and one completed it is false.
    /// </summary>
    [JsonIgnore]
    public bool IsTheFirstVariant => VariantIDs == null || VariantIDs.Count <= 1 || VariantsInserted == 0;
    /// <summary>
    /// True for a single variant or none, or once every variant has completed. With three variants
    /// and one completed it is false, so that case is neither first nor last.
    /// </summary>
    [JsonIgnore]
    public bool IsTheLastVariant => VariantIDs == null || VariantIDs.Count <= 1 || VariantsToBeInserted == 0;

    [JsonProperty("QmodelId", NullValueHandling = NullValueHandling.Ignore)]
    public string QmodelId { get; set; }
    [JsonProperty("QmodelId_2013", NullValueHandling = NullValueHandling.Ignore)]
    public string QmodelId_2013 { get; set; }

    [JsonIgnore, Obsolete("Use ProductRef and ZIP download instead.")]
    public string FirstRfaAttachmentRef
    {
      // Returns the first inherited RFA reference, or null when the list is null or empty.
      get
      {
        return (RfaAttachmentRefs != null && RfaAttachmentRefs.Count > 0)
          ? RfaAttachmentRefs[0] : null;
      }
    }
    [JsonProperty("QpdRfaFileName", NullValueHandling = NullValueHandling.Ignore)]
    public string QpdRfaFileName { get; set; }
    [JsonProperty("UseRfa")]
    public bool? UseRfa { get; set; }
    [JsonProperty("UseBelviLixDialogs")]
    public bool? UseBelviLixDialogs { get; set; }
    [JsonIgnore]
    public bool HasRfaAvailableOnCloud
    {
      // Relies on FirstRfaAttachmentRef, so only the first RFA reference is checked for being
      // non-empty.
      get
      {
        return !string.IsNullOrEmpty(FirstRfaAttachmentRef);
      }
    }
    [JsonIgnore]
    public bool HasQpdAvailableOnCloud
    {
      // A non-empty attachment reference or product reference counts as QPD data.
      get
      {
        return !string.IsNullOrEmpty(this.AttachmentReference) ||
          !string.IsNullOrEmpty(this.ProductReference);
      }
    }
    [JsonIgnore]
    public bool HasZipAvailableOnCloud
    {
      // Only the product reference counts here, so whenever this is true HasQpdAvailableOnCloud is
      // true as well.
      get
      {
        return (!string.IsNullOrEmpty(this.ProductReference));
      }
    }
    [JsonIgnore]
    public bool HasDataAvailableOnCloud
    {
      get
      {
        return this.HasZipAvailableOnCloud ||
        this.HasQpdAvailableOnCloud || this.HasRfaAvailableOnCloud;
      }
    }
    #endregion

    /// <summary>
    /// This is identical to ProductCode. Keeped for now.
    /// </summary>
    [JsonProperty("Code")]
    [Obsolete("Use 'ProductCode' instead. Kept for legacy purposes for now since listed in IProductData and is returned from cloud.")]
    public override string Code
    {
      // Forwards both ways to ProductCode, so the "Code" and "ProductCode" JSON keys read and
      // write the same value.
      get { return this.ProductCode; }
      set { this.ProductCode = value; }
    }

    /// <remarks>
    /// Only include if it has a value.
    /// </remarks>
    [JsonIgnore]
    public string TargetPlatform { get; set; }

    [CloudData(CloudDataType.Product, "MagiCloudProductCode")]
    [JsonProperty("ProductCode")]
    public string ProductCode { get; set; }
    [CloudData(CloudDataType.Variant, "MagiCloudProductCode")]
    [JsonProperty("VariantCode")]
    public string VariantCode { get; set; }
    /// <summary>
    /// Depedent on English language.
    /// </summary>
    [JsonProperty("PartClassName", NullValueHandling = NullValueHandling.Ignore)]
    public string PartClassName { get; set; }
    [JsonProperty("ClassId", NullValueHandling = NullValueHandling.Ignore)]
    public uint ClassID { get; set; }
    [JsonProperty("ClassName", NullValueHandling = NullValueHandling.Ignore)]
    public string ClassName { get; set; }
    [JsonProperty("DeviceType", NullValueHandling = NullValueHandling.Ignore)]
    public string DeviceType { get; set; }
    [JsonProperty("SizingMode", NullValueHandling = NullValueHandling.Ignore)]
    public short SizingMode { get; set; }
    [JsonIgnore]
    public string VersionID { get; set; }
    [JsonIgnore]
    public string ManufacturerName { get; set; }
    [JsonIgnore]
    public string ManufacturerAbbr { get; set; }
    [JsonIgnore]
    public string MarketAreas { get; set; }

    [JsonIgnore]
    public MemoryStream QpdStream { get; set; }
    [JsonIgnore]
    public MemoryStream MrvStream { get; set; }
    [JsonIgnore]
    public MemoryStream RfaStream { get; set; }
    /// <summary>
    /// False for a null stream and for a zero-length stream alike.
    /// </summary>
    [JsonIgnore]
    public bool HasQpdStream { get { return (this.QpdStream?.Length ?? 0) > 0; } }
    [JsonIgnore]
    public bool HasRfaStream { get { return (this.RfaStream?.Length ?? 0) > 0; } }
    [JsonIgnore]
    public bool HasMrvStream { get { return (this.MrvStream?.Length ?? 0) > 0; } }
    /// <summary>
    /// True if at least one of the three local streams holds bytes.
    /// </summary>
    [JsonIgnore]
    public bool HasDataStream { get { return this.HasQpdStream || this.HasRfaStream || this.HasMrvStream; } }
    /// <summary>
    /// Encode a base64 stream into a QPD stream in object. Do not use a custom
    /// stream after this property is used.
    /// </summary>
    [JsonProperty("QpdStreamBase64", NullValueHandling = NullValueHandling.Ignore)]
    public string QpdStreamBase64
    {
      // Replaces QpdStream with a new stream over the decoded bytes, or with null when given null.
      // Input that is not valid Base64 throws FormatException from Convert.
      set
      {
        this.QpdStream = (value != null)
          ? new MemoryStream(Convert.FromBase64String(value))
          : null;
      }
      // ToArray copies the stream's whole content whatever its Position, so reading this property
      // leaves the stream's position unchanged.
      get
      {
        return (QpdStream != null)
          ? Convert.ToBase64String(QpdStream.ToArray())
          : null;
      }
    }

    [JsonProperty("Modifications")]
    public List<EntryModification> Modifications { get; set; }

    [JsonProperty("CustomData")]
    public string CustomData { get; set; }

    /// <summary>
    /// Newtonsoft reads and writes this internal property because it carries JsonProperty.
    /// </summary>
    [JsonProperty("KeepOpen")]
    internal bool KeepOpen { get; set; }

    [JsonProperty("IsVariantInsert")]
    public bool IsVariantInsert { get; set; }

    [JsonProperty("HasLodSupport")]
    public bool HasLodSupport { get; set; }

    [JsonProperty("AdditionalData")]
    public AdditionalData AdditionalData { get; set; }

    public TimeSpan ConversionTime { get; set; }
    /// <summary>
    /// The attribute above applies to CreateInstanceToDrawing, which defaults to true when the JSON
    /// omits it.
    /// </summary>
    [JsonProperty("CreateInstanceToDrawing")]

    public bool CreateInstanceToDrawing { get; set; } = true;

    [JsonIgnore]
    internal InsertType InsertType
    {
      // QPD on the cloud takes precedence over RFA. Family versus variant comes from the inherited
      // IsFamilyInsert flag, and HasLodSupport picks the LOD flavour of each. For example, a
      // product reference with IsFamilyInsert false and HasLodSupport true gives
      // QpdVariantWithLod. With neither QPD nor RFA references the result is Unknown.
      get
      {
        if (HasQpdAvailableOnCloud)
        {
          if (IsFamilyInsert)
          {
            if (HasLodSupport)
              return InsertType.QpdFamilyWithLod;
            else
              return InsertType.QpdFamily;
          }
          else
          {
            if (HasLodSupport)
              return InsertType.QpdVariantWithLod;
            else
              return InsertType.QpdVariant;
          }
        }
        else if (HasRfaAvailableOnCloud)
        {
          return InsertType.RfaToProject;
        }
        return InsertType.Unknown;
      }
    }

    #region On-Insert Events
    [JsonIgnore]
    public InsertState InsertState
    {
      set
      {
        // The lock makes the compare, both event raises and the assignment one step per thread,
        // and handlers run while it is held.
        lock (InsertStateLock)
        {
          // Setting the current value again raises no events and keeps the existing user message.
          if (value != _InsertState)
          {
            var oldValue = _InsertState;
            // Changing handlers still see the old state in InsertState, because the assignment
            // comes after this call.
            this.InvokeOnInsertStateChanging(value, oldValue);
            _InsertState = value;
            // A state change always clears any earlier user message, so a message for the new
            // state has to be set after the assignment.
            this.InsertStateUserMessage = string.Empty;
            this.InvokeOnInsertStateChanged(value, oldValue);
          }
        }
      }
      get
      {
        return _InsertState;
      }
    }

    [JsonIgnore]
    public BelviLixApiResultType InsertToDatasetResult { get; set; }

    [JsonIgnore]
    public bool IsCancelled { get; set; }

    [JsonIgnore]
    public string InsertStateUserMessage { get; set; }

    #region Private Variables
    [JsonIgnore]
    private InsertState _InsertState = InsertState.NotStarted;
    #endregion
    #region Private Events
    private event OnInsertStateChangingHandler _InsertStateChanging;
    private void InvokeOnInsertStateChanging(InsertState newValue, InsertState oldValue)
    {
      if (_InsertStateChanging != null)
      {
        var eventArgs = new InsertStateChangeEventArgs(newValue, oldValue);
        // Handlers run from last subscribed to first and are called through reflection, so an
        // exception thrown inside one reaches the caller wrapped in TargetInvocationException and
        // stops the handlers that remain.
        var @Delegate = _InsertStateChanging.GetInvocationList();
        for (int i = @Delegate.Length - 1; i >= 0; i--)
        {
          var handler = @Delegate[i];
          handler.Method.Invoke(handler.Target, new object[2] { this, eventArgs });
        }
      }
    }
    private event OnInsertStateChangedHandler _InsertStateChanged;
    private void InvokeOnInsertStateChanged(InsertState newValue, InsertState oldValue)
    {
      if (_InsertStateChanged != null)
      {
        var eventArgs = new InsertStateChangeEventArgs(newValue, oldValue);
        // Same reverse-order reflection call as the Changing raise, run after the new state has
        // been stored.
        var @Delegate = _InsertStateChanged.GetInvocationList();
        for (int i = @Delegate.Length - 1; i >= 0; i--)
        {
          var handler = @Delegate[i];
          handler.Method.Invoke(handler.Target, new object[2] { this, eventArgs });
        }
      }
    }
    #endregion
    #region Public Delegates & Events
    public delegate void OnInsertStateChangedHandler(object sender, InsertStateChangeEventArgs args);
    public delegate void OnInsertStateChangingHandler(object sender, InsertStateChangeEventArgs args);
    /// <summary>
    /// Custom accessors expose the private event. Subscribers are called by the Invoke methods
    /// above, not directly.
    /// </summary>
    public event OnInsertStateChangingHandler InsertStateChanging
    {
      add { _InsertStateChanging += value; }
      remove { _InsertStateChanging -= value; }
    }
    public event OnInsertStateChangedHandler InsertStateChanged
    {
      add { _InsertStateChanged += value; }
      remove { _InsertStateChanged -= value; }
    }
    #endregion
    #region Private Object
    object InsertStateLock = new object();
    #endregion
    #endregion
  }
}
