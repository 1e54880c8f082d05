/*
 * Defines the JSON shape of a diagnostic report. A Report holds metadata and a ReportData payload
 * made of application, platform, OS and hardware details plus log entries. Enum and Version values
 * are kept as typed properties that are ignored by JSON, and each is paired with a string property
 * that converts on every get and set. The typed Data object is not serialized itself; only the
 * string in EncryptedData travels under "data".
 */
using RenriRix.Data.Additional;
using RenriRix.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RenriRix.Data.Report
{
  public class ReportLogEntry
  {
    #region JSON
    [JsonProperty("code")]
    public string ErrorCode { get; set; }
    [JsonIgnore]
    public ErrorLevel ErrorLevel { get; set; }
    /// <summary>
    /// Writes the enum member name. On read, Enum.Parse is case-sensitive and throws for a null or
    /// unknown name, so the whole entry fails to deserialize.
    /// </summary>
    [JsonProperty("level")]
    public string ErrorLevelStr
    {
      get { return this.ErrorLevel.ToString(); }
      set { this.ErrorLevel = (ErrorLevel)Enum.Parse(typeof(ErrorLevel), value); }
    }
    [JsonProperty("timestamp")]
    public DateTime Timestamp { get; set; }
    [JsonProperty("message")]
    public string Message { get; set; }
    [JsonProperty("friendly_message")]
    public string FriendlyMessage { get; set; }
    [JsonIgnore]
    public Guid TrackingCode { get; set; }
    #endregion
  }
  public class ReportHardwareInfo
  {
    #region JSON
    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("processorcount")]
    public int ProcessorCount { get; set; }
    [JsonProperty("is64bit")]
    public bool Is64BitOS { get; set; } // OSArchitecture != X86
    #endregion
  }

  public class ReportMetaData
  {
    [JsonProperty("type")]
    public ReportType Type { get; set; }
    [JsonProperty("trackingcode")]
    public string TrackingCode { get; set; }
    [JsonProperty("publickeyhash")]
    public string PublicKeyHash { get; set; }
    [JsonIgnore]
    public Version ControllerVersion { get; set; }
    [JsonProperty("ctrversion")]
    public string ControllerVersionStr
    {
      // A null version is written as null. On read a null string gives a null Version, while a
      // malformed one makes Version.Parse throw.
      get { return this.ControllerVersion?.ToString(); }
      set { this.ControllerVersion = value != null ? Version.Parse(value) : null; }
    }
    /// <summary>
    /// Don't use the Local one if you're sorting in Kibana or SQL-based DBs.
    /// </summary>
    [JsonProperty("timestamp_local")]
    public DateTime TimestampLocal { get; set; }
    [JsonProperty("timestamp_utc")]
    public DateTime TimestampUtc { get; set; }
    [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
    public string Message { get; set; }
  }
  public class ReportApplicationInfo
  {
    [JsonIgnore]
    public AppType Type { get; set; }
    [JsonProperty("title")]
    public string Title { get; set; }
    [JsonIgnore]
    public Version Version { get; set; }
    [JsonProperty("version")]
    public string VersionStr
    {
      // Same null-passing conversion as ReportMetaData.ControllerVersionStr. For example, "2.1.0"
      // becomes a Version with major 2, minor 1 and build 0.
      get { return this.Version?.ToString(); }
      set { this.Version = value != null ? Version.Parse(value) : null; }
    }
    [JsonProperty("culture")]
    public CultureInfo Culture { get; set; }
  }

  public class Report
  {
    /// <summary>
    /// Meta and Data start as empty objects so callers can fill them without null checks. JSON
    /// deserialization may still replace Meta with null.
    /// </summary>
    public Report()
    {
      this.Meta = new ReportMetaData();
      this.Data = new ReportData();
    }
    [JsonIgnore]
    public string UserName { get; set; }
    [JsonProperty("meta")]
    public ReportMetaData Meta { get; set; }
    [JsonIgnore]
    public string DataFilePath { get; set; }
    /// <summary>
    /// Excluded from JSON, so the payload has to be carried through EncryptedData for it to appear
    /// in the serialized report.
    /// </summary>
    [JsonIgnore]
    public ReportData Data { get; set; }
    /// <summary>
    /// Handle the serialization of ReportData into this and vice versa with the Method.
    /// </summary>
    [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
    public string EncryptedData { get; set; }
  }
  public class ReportData
  {
    /// <summary>
    /// SubscriptionID and Company will be added by the ReportDataAdapter automatically.
    /// EnrolledEmail, etc. will be added from the MagiCloud when online.
    /// </summary>
    [JsonProperty("useridhash")]
    public string BelviLixUserIdHash { get; set; }

    [JsonProperty("application")]
    public ReportApplicationInfo Application { get; set; }
    [JsonProperty("belvilix")]
    public ReportApplicationInfo BelviLix { get; set; }
    [JsonProperty("platform")]
    public ReportApplicationInfo Platform { get; set; }
    [JsonProperty("operatingsystem")]
    public ReportOSInfo OperatingSystem { get; set; }
    [JsonProperty("hardware")]
    public ReportHardwareInfo Hardware { get; set; }

    /// <summary>
    /// These last-shown error fields are ignored by JSON and never leave the process through this
    /// class.
    /// </summary>
    [JsonIgnore]
    public ResourceCode? LastShownErrorResCode { get; set; }
    [JsonIgnore]
    public string LastShownErrorCode { get; set; }
    [JsonIgnore]
    public string LastShownTimeUtc { get; set; }
    [JsonIgnore]
    public string LastShownTimeLocal { get; set; }
    [JsonIgnore]
    public ReportLogEntry LastShownError { get; set; }
    [JsonProperty("logs")]
    public List<ReportLogEntry> Logs { get; set; }
  }
  public class ReportOSInfo
  {
    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("platformid")]
    public string PlatformID { get; set; }
    [JsonIgnore]
    public Version Version { get; set; }
    /// <summary>
    /// Same string and Version round trip as the other VersionStr properties.
    /// </summary>
    [JsonProperty("version")]
    public string VersionStr
    {
      get { return this.Version?.ToString(); }
      set { this.Version = value != null ? Version.Parse(value) : null; }
    }
    [JsonProperty("servicepack")]
    public string ServicePack { get; set; }
    [JsonProperty("culture")]
    public CultureInfo Culture { get; set; }
  }
}
