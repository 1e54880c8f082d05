/*
 * A pipe-component variant that adds a single DpCurve to the pressure data. After a read, the base
 * handling runs and then the pipe-component dp curve list is built. Before a save, the base runs,
 * a DpCurve whose Dp and Qv both equal -999 is cleared, and the port sizes and DN are updated.
 * Initialization fills a missing DpCurve and HnDeviceDimData with defaults. Cloning picks the
 * variant type of the copy from a class ID.
 */
using RenroTo.Models.Attributes.AttributeProperties;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Utils;
using System.Collections.Generic;

namespace RenroTo.Models.Variants
{
    public class MixingValveVariant : PipeComponentVariant
    {
        /// <summary>
        /// Returns the base datasets plus Pressure mapped to PressureAttributes. Dictionary.Add
        /// throws ArgumentException if the base already lists Pressure.
        /// </summary>
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                var availableDatasets = new Dictionary<Dataset, List<string>>();
                base.AvailableDatasets.ForEach(x => availableDatasets.Add(x.Key, x.Value));

                availableDatasets.Add(Dataset.Pressure, this.PressureAttributes);
                return availableDatasets;
            }
        }
        /// <summary>
        /// Builds a new list on each call: the base pressure keys followed by "DpCurve".
        /// </summary>
        public override List<string> PressureAttributes
        {
            get
            {
                List<string> keys = new List<string>();
                base.PressureAttributes.ForEach(x => keys.Add(x));
                keys.Add("DpCurve");
                return keys;
            }
        }
        public override void VariantUpdateAfterRead()
        {
            base.VariantUpdateAfterRead();
            this.InitializeDpCurvesPipeComponentList();
        }
        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();
            // Only a curve with both Dp and Qv at -999 is replaced by null, so that curve is not
            // stored. A curve with just one of the two at -999, for example Dp -999 and Qv 120, is
            // kept as it is.
            if (this.Attributes["DpCurve"].GetValue<object>() is DpCurve dpCurveInAttribute && dpCurveInAttribute != null && dpCurveInAttribute.Dp == -999.0f && dpCurveInAttribute.Qv == -999.0f)
            {
                this.Attributes["DpCurve"].SetValue<object>(null);
            }
            this.UpdateConnectionPortSizesAndDN();
        }
        /// <summary>
        /// Defaults apply only where the attribute exists and holds no value. A missing DpCurve
        /// becomes an empty DpCurve, and a missing HnDeviceDimData becomes one with DpMin 1. Values
        /// that are already set are left unchanged.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            this.UpdateDimensionsFromQmodelParams();
            this.TryGetAttribute(Attribute.ATT_DP_CURVE.GetName(), out ProductAttribute dpCurveAttribute);
            if (dpCurveAttribute != null && dpCurveAttribute.GetValue<object>() == null)
            {
                dpCurveAttribute.SetValue<object>(new DpCurve());
            }
            this.TryGetAttribute(Attribute.ATT_HN_DEVICE_DIM_DATA.GetName(), out ProductAttribute hnDeviceDimDataAttribute);
            if (hnDeviceDimDataAttribute != null && hnDeviceDimDataAttribute.GetValue<object>() == null)
            {
                hnDeviceDimDataAttribute.SetValue<object>(new HnDeviceDimData() { DpMin = 1.0f });
            }
        }

        /// <summary>
        /// A non-null class ID picks the clone type through the switch. CRADIATOR_VALVE and
        /// CHANDLING_VALVE both give RadiatorValveVariant, and any unlisted ID falls back to
        /// MixingValveVariant while still passing that ID on. Every branch forwards
        /// updateAfterRead.
        /// </summary>
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            if (cloneClassID != null) { 
                switch(cloneClassID)
                {   
                    case cid.COTHER_PIPE_COMPONENT:
                        return base.Clone<OtherPipeComponentVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
                    case cid.COTHERVALVE:
                        return base.Clone<OtherValveVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
                    case cid.CRADIATOR_VALVE:
                        return base.Clone<RadiatorValveVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
                    case cid.CHANDLING_VALVE:
                        return base.Clone<RadiatorValveVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
                    case cid.CSTOPVALVE:
                        return base.Clone<StopValveVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
                    case cid.CBALANCE_VALVE:
                        return base.Clone<BalancingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
                    case cid.CTHREEPORTVALVE:
                        return base.Clone<ThreePortValveVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
                    case cid.CMIXINGVALVE:
                        return base.Clone<MixingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
                }
                return base.Clone<MixingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
            }
            // With no requested ID, this variant's own ClassID is passed to the base in place of
            // null.
            return base.Clone<MixingValveVariant>(selectedAttributes, this.ClassID, selectedDatasets, updateAfterRead);
        }

    }
}
