/*
 * Models a venturi valve pipe component. On initialization it updates dimensions from the Qmodel
 * and seeds heating device data with Func = 12, and before saving it updates connection ports and
 * DN.
 */
using System;
using System.Collections.Generic;

using RenroTo.Utils;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Models.Variants
{
    public class VenturiValveVariant : PipeComponentVariant
    {
        public override void ClassSpecificInitializationOfVariant()
        {
            UpdateDimensionsFromQmodelParams();

            ProductAttribute attribute;
            TryGetAttribute(CommonUtils.GetName(new { fUseProdData = (short)1657 }), out attribute);
            // When the heating device data attribute exists without a value, it receives a new
            // object with Func = 12; a loaded value is left as it is.
            TryGetAttribute(CommonUtils.GetName(new { HnDeviceDimData = (short)1649 }), out attribute);
            if (attribute != null && (attribute.GetValue<object>() == null))
            {
                attribute.SetValue<object>(new HnDeviceDimData() { Func = 12 });
            }
        }

        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();
            UpdateConnectionPortSizesAndDN();
        }
        /// <summary>
        /// Always clones as VenturiValveVariant, passing cloneClassID when given and this variant's
        /// ClassID otherwise.
        /// </summary>
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            if (cloneClassID != null)
            {
                return base.Clone<VenturiValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
            }

            return base.Clone<VenturiValveVariant>(selectedAttributes, ClassID, selectedDatasets);
        }
    }
}
