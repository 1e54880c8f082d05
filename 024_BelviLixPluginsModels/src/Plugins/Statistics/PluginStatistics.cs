// Usage statistics of the plug-ins: what was done with which product, collected per session and handed to the telemetry server on flush.
using System.Collections.Generic;

namespace BelviLix.Plugins.Statistics
{
    /// <summary>What was done with a product. 2 and 3 are the shunt update result codes (replaced, updated).</summary>
    public enum Action
    {
        Insert = 0,
        Inserted = 1,
        Replaced = 2,
        Updated = 3,
        InsertNew = 4,
        Update = 5,
        Thumbnail = 6,
        Edit = 7,
        RightClick = 8
    }

    public enum TelemetryServer
    {
        InfluxDb
    }

    public class PluginStats
    {
        public Action Action { get; set; }
        public string ManufacturerName { get; set; }
        public string ManufacturerId { get; set; }
        public string ModuleName { get; set; }
        public string Platform { get; set; }
        public string PlatformVersion { get; set; }
        public string PluginName { get; set; }
        public string PluginVersion { get; set; }
        public string ProductCode { get; set; }
        public string VariantCode { get; set; }
        public string Discipline { get; set; }
        public string ProductClass { get; set; }
        public string CustomClass { get; set; }
    }

    /// <summary>Collects insert and update statistics of a session until they are flushed.</summary>
    public class BelviLixPluginStatistics
    {
        public TelemetryServer? Server { get; private set; }
        public List<PluginStats> InsertStatistics { get; } = new List<PluginStats>();
        public List<PluginStats> UpdateStatistics { get; } = new List<PluginStats>();

        public void InitializeStatistics(TelemetryServer server)
        {
            Server = server;
        }

        public void AddInsertStatistics(PluginStats stats)
        {
            InsertStatistics.Add(stats);
        }

        public void AddUpdateStatistics(PluginStats stats)
        {
            UpdateStatistics.Add(stats);
        }

        /// <summary>No telemetry server is reachable from here: the collected records are dropped.</summary>
        public void FlushStatistics()
        {
            InsertStatistics.Clear();
            UpdateStatistics.Clear();
        }
    }
}
