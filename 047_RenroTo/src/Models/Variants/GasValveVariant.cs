/*
 * A valve variant whose datasets are the base's, copied into a new dictionary on each access.
 * Initialization takes its dimensions from the qmodel parameters. Saving runs the base save first
 * and then updates the gas connection port sizes and diameters. Clone asks the base for a
 * GasValveVariant whatever T is, and forwards every argument.
 */
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Utils;
using System.Collections.Generic;

namespace RenroTo.Models.Variants
{
    public class GasValveVariant : Variant
    {
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                var availableDatasets = new Dictionary<Dataset, List<string>>();
                base.AvailableDatasets.ForEach(x => availableDatasets.Add(x.Key, x.Value));

                return availableDatasets;
            }
        }
        public override void VariantUpdateAfterRead()
        {
            base.VariantUpdateAfterRead();
        }
        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();
            this.UpdateGasConnectionPortSizesAndDiameters();
        }
        public override void ClassSpecificInitializationOfVariant()
        {
            this.UpdateDimensionsFromQmodelParams();
        }

        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            // The requested class ID is passed through to the base clone.
            return base.Clone<GasValveVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
        }
    }
}
