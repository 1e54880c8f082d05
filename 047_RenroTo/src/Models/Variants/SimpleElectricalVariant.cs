/*
 * GeneralElectricalVariant runs the base save and then copies the L, W and H qmodel parameters,
 * truncated toward zero, into the Length, width and height attributes where those attributes
 * exist. SimpleElectricalVariant adds nothing to that behaviour except its Clone, which asks the
 * base for a SimpleElectricalVariant whatever T is and forwards every argument.
 */
using RenroTo.Utils;
using System;
using System.Collections.Generic;

namespace RenroTo.Models.Variants
{
    public class SimpleElectricalVariant : GeneralElectricalVariant
    {
        public SimpleElectricalVariant()
        {

        }

        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, 
            List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            return base.Clone<SimpleElectricalVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
        }
    }
    public class GeneralElectricalVariant : Variant
    {
        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();
            UpdateSymbolDimensionsFromQmodelParams();
        }

        /// <summary>
        /// Does nothing if there are no qmodel parameters. Each value is truncated toward zero
        /// before the cast to short, so an L of 149.7 is stored as 149 and -2.6 is stored as -2.
        /// </summary>
        private void UpdateSymbolDimensionsFromQmodelParams()
        {
            ProductAttribute qmodelAttribute = QmodelParams.GetQmodelParams(this);
            if (qmodelAttribute != null)
            {
                if (this.TryGetAttribute("Length", out ProductAttribute lengthAttribute))
                {
                    float length = QmodelParams.GetValue(qmodelAttribute, "L");
                    lengthAttribute.SetValue<short>((short)Math.Truncate(length));
                }
                if (this.TryGetAttribute("width", out ProductAttribute widthAttribute))
                {
                    float width = QmodelParams.GetValue(qmodelAttribute, "W");
                    widthAttribute.SetValue<short>((short)Math.Truncate(width));
                }
                if (this.TryGetAttribute("height", out ProductAttribute heightAttribute))
                {
                    float height = QmodelParams.GetValue(qmodelAttribute, "H");
                    heightAttribute.SetValue<short>((short)Math.Truncate(height));
                }
            }
        }
    }
}
