/*
 * A pipe-component variant with one DpCurve in its pressure data. After a read, the base handling
 * runs and then the pipe-component dp curve list is built. Before a save, the base runs first, a
 * DpCurve with both Dp and Qv at -999 is cleared, and the port sizes and DN are updated.
 * Initialization sets the dimensions from the qmodel parameters and fills missing curve and
 * HnDeviceDimData values. Cloning maps class IDs to variant types.
 */
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Utils;
using System.Collections.Generic;

namespace RenroTo.Models.Variants
{
    public class StopValveVariant : PipeComponentVariant
    {
        /// <summary>
        /// Returns the base datasets plus Pressure; Dictionary.Add throws ArgumentException if the
        /// base already has Pressure.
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
        /// Builds a new list on each call, made of the base keys followed by "DpCurve".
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
            // A curve is cleared only when both Dp and Qv are -999, so a curve with only one of
            // them at -999 is still saved.
            if (this.Attributes["DpCurve"].GetValue<object>() is DpCurve dpCurveInAttribute && dpCurveInAttribute != null && dpCurveInAttribute.Dp == -999.0f && dpCurveInAttribute.Qv == -999.0f)
            {
                this.Attributes["DpCurve"].SetValue<object>(null);
            }
            this.UpdateConnectionPortSizesAndDN();
        }
        /// <summary>
        /// Defaults are written only into attributes that exist and hold no value: an empty
        /// DpCurve, and HnDeviceDimData with DpMin 1.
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
        /// A non-null ID picks the clone type, with CRADIATOR_VALVE and CHANDLING_VALVE both giving
        /// RadiatorValveVariant. Unlisted IDs fall back to StopValveVariant while keeping the
        /// requested ID.
        /// </summary>
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            if (cloneClassID != null)
            {
                switch (cloneClassID)
                {
                    case cid.COTHER_PIPE_COMPONENT:
                        return base.Clone<OtherPipeComponentVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.COTHERVALVE:
                        return base.Clone<OtherValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CRADIATOR_VALVE:
                        return base.Clone<RadiatorValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CHANDLING_VALVE:
                        return base.Clone<RadiatorValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CSTOPVALVE:
                        return base.Clone<StopValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CBALANCE_VALVE:
                        return base.Clone<BalancingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CTHREEPORTVALVE:
                        return base.Clone<ThreePortValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CMIXINGVALVE:
                        return base.Clone<MixingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                }
                return base.Clone<StopValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
            }
            // When no ID is requested, this variant's own ClassID is passed to the base in place
            // of null.
            return base.Clone<StopValveVariant>(selectedAttributes, this.ClassID, selectedDatasets);
        } 
    }
}
