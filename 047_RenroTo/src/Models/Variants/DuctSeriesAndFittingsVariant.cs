/*
 * A variant type that offers no datasets, returning a new empty dictionary on every access.
 */
using System.Collections.Generic;

namespace RenroTo.Models.Variants
{
    public class DuctSeriesAndFittingsVariant : Variant
    {
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                return new Dictionary<Dataset, List<string>>();
            }
        }
    }
}
