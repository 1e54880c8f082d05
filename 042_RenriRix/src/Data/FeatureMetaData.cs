/*
 * Records one feature run: the constructor stamps the UTC creation time. Duration runs to
 * EndTimeUtc, or to the current time while no end is set, so its value keeps growing until
 * EndTimeUtc is assigned.
 */
using RenriRix.Data.Cloud;
using System;

namespace RenriRix.Data
{
    public class FeatureMetaData
    {
        public DateTime CreatedTimeUtc { get; private set; }
        public DateTime? EndTimeUtc { get; set; }
        public TimeSpan Duration => (EndTimeUtc ?? DateTime.UtcNow) - CreatedTimeUtc;

        public FeatureMetaData(FeatureData feature)
        {
            CreatedTimeUtc = DateTime.UtcNow;
            Feature = feature;
        }

        public FeatureData Feature { get; private set; }
        public BrowseResult BrowseResult { get; set; }
        public OperationSwitchInfo SwitchedFrom { get;set; }
        public OperationSwitchInfo SwitchedTo { get; set; }
    }
}
