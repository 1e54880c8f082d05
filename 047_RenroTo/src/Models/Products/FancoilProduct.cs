/*
 * Gives fan coil products their default exclude code pairs, moves the Cn and Hn dimension data and
 * curve attributes into a variant, and clones them as FancoilProduct.
 */
using System.Collections.Generic;
using System;
using RenroTo.Interfaces;
using RenroTo.Models.Qmd.Calculators;
using RenroTo.Qbase;
using RenroTo.Utils;
using RenroTo.Validators;
using RenroTo.Models.Qmd.Validators;
using RenroTo.Utils.Converters;
using RenroTo.Utils.Enums;

namespace RenroTo.Models.Products
{
    public class FancoilProduct : Product
    {
        public override void HandleExcludeApplication(string exclude = "")
        {
            // An empty exclude selects the LoD-only pair or the standard pair; any other value is
            // passed on as given.
            if (exclude.Equals(string.Empty))
            {
                if (IsLodOnly)
                    base.HandleExcludeApplication("MC182,MRV182");
                else
                    base.HandleExcludeApplication("MC141,MRV141");
            }
            else
                base.HandleExcludeApplication(exclude);
        }
        public override void MoveValuesToVariant(Variant variant)
        {
            MoveToVariant<object>("CnDeviceDimData", variant);
            MoveToVariant<object>("HnDeviceDimData", variant);

            MoveToVariant<object>("HnDpCurve", variant);
            MoveToVariant<object>("CnDpCurve", variant);

            // After the four moves, the product's own ConnectionPortSizes value is set to null, if
            // that attribute exists.
            ProductAttribute attribute = null;
            if (TryGetAttribute(MCDbIds.ConnectionPortSizes.GetName(), out attribute))
                attribute.SetValue<object[]>(null);
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            return base.Clone<FancoilProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }
    }

}
