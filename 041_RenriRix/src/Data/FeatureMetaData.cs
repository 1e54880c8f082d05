/*
 * Tracks timing and switch details for one feature run, timed from the moment of construction.
 */
using RenriRix.Data.Cloud;
using System;

namespace RenriRix.Data
{
    public class FeatureMetaData
    {
        public DateTime CreatedTimeUtc { get; private set; }
        public DateTime? EndTimeUtc { get; set; }
        /// <summary>
        /// Until EndTimeUtc is set, the duration keeps growing against the current UTC time.
        /// </summary>
        public TimeSpan Duration => (this.EndTimeUtc ?? DateTime.UtcNow) - this.CreatedTimeUtc;

        public FeatureMetaData(FeatureData feature)
        {
            this.CreatedTimeUtc = DateTime.UtcNow;
            this.Feature = feature;
        }

        public FeatureData Feature { get; private set; }

        public BrowseResult BrowseResult { get; set; }
        public OperationSwitchInfo SwitchedFrom { get; set; }
        public OperationSwitchInfo SwitchedTo { get; set; }
    }
}
