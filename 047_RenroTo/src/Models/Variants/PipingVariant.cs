/*
 * A variant type that exposes the base datasets plus a VirtualDiagramLimits dataset. That
 * dataset's keys are the base diagram-limit keys with "HnDeviceDimData" appended.
 */
using System.Collections.Generic;

namespace RenroTo.Models.Variants
{
    public class PipingVariant : Variant
    {
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                var availableDatasets = new Dictionary<Dataset, List<string>>();
                foreach (var dataset in base.AvailableDatasets)
                {
                    availableDatasets.Add(dataset.Key, dataset.Value);
                }

                // Dictionary.Add throws ArgumentException if the base already defines
                // VirtualDiagramLimits.
                availableDatasets.Add(Dataset.VirtualDiagramLimits, this.DiagramLimitAttributes);

                return availableDatasets;
            }
        }
        public override List<string> DiagramLimitAttributes
        {
            get
            {
                List<string> attributeKeys = new List<string>();
                base.DiagramLimitAttributes.ForEach(x => attributeKeys.Add(x));
                attributeKeys.Add("HnDeviceDimData");

                return attributeKeys;
            }
        }
    }
}
