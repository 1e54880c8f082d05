/*
 * A variant type that offers no datasets, returning a new empty dictionary on every access. Its
 * Clone asks the base for a CableTrayAndConduitFittingsVariant whatever T the caller supplies, and
 * forwards the selected attributes, class ID and datasets.
 */
using System.Collections.Generic;

namespace RenroTo.Models.Variants
{
    public class CableTrayAndConduitFittingsVariant : Variant
    {
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                return new Dictionary<Dataset, List<string>>();
            }
        }
        
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            return base.Clone<CableTrayAndConduitFittingsVariant>(selectedAttributes, cloneClassID, selectedDatasets);
        }
    }
}
