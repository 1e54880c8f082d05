/*
 * Models a three-port valve as a pipe component with a Pressure dataset that holds the DpCurve
 * key. After reading, it rebuilds the pipe-component curve list. Before saving, it drops a DpCurve
 * whose Dp and Qv are both -999f, then updates connection ports and DN. On initialization it seeds
 * an empty DpCurve and heating device data. Clone can turn it into another valve or pipe-component
 * variant, chosen by class ID.
 */
using RenroTo.Utils;
using RenroTo.Models.OverridedMagiQpd;
using System.Collections.Generic;

namespace RenroTo.Models.Variants
{
    public class ThreePortValveVariant : PipeComponentVariant
    {
        /// <summary>
        /// Creates a new dictionary on each read. Add throws if the base already provides a
        /// Pressure entry.
        /// </summary>
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                var datasets = new Dictionary<Dataset, List<string>>();
                CommonUtils.ForEach(base.AvailableDatasets, x => datasets.Add(x.Key, x.Value));
                datasets.Add(Dataset.Pressure, PressureAttributes);
                return datasets;
            }
        }

        public override List<string> PressureAttributes
        {
            get
            {
                var keys = new List<string>();
                base.PressureAttributes.ForEach(x => keys.Add(x));
                keys.Add("DpCurve");

                return keys;
            }
        }

        public override void VariantUpdateAfterRead()
        {
            base.VariantUpdateAfterRead();

            InitializeDpCurvesPipeComponentList();
        }

        /// <summary>
        /// The curve is cleared before UpdateConnectionPortSizesAndDN runs. A curve with only one
        /// of Dp and Qv at -999f is kept.
        /// </summary>
        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();

            DpCurve dpCurve = Attributes["DpCurve"].GetValue<object>() as DpCurve;
            if (dpCurve != null)
            {
                if ((dpCurve.Dp == -999f) && (dpCurve.Qv == -999f))
                {
                    Attributes["DpCurve"].SetValue<object>(null);

                }
            }
            UpdateConnectionPortSizesAndDN();
        }

        /// <summary>
        /// Defaults are written only where the attribute exists and holds no value: a new DpCurve,
        /// and heating device data with DpMin = 1.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            UpdateDimensionsFromQmodelParams();

            ProductAttribute attribute;
            TryGetAttribute(CommonUtils.GetName(new { DpCurve = (short)1651 }), out attribute);
            if (attribute != null && (attribute.GetValue<object>() == null))
            {
                attribute.SetValue<object>(new DpCurve());
            }

            TryGetAttribute(CommonUtils.GetName(new { HnDeviceDimData = (short)1649 }), out attribute);
            if (attribute != null && (attribute.GetValue<object>() == null))
            {
                attribute.SetValue<object>(new HnDeviceDimData() { DpMin = 1 });
            }
        }
        /// <summary>
        /// With a class ID, the switch picks the target variant type. Both the radiator and the
        /// handling valve IDs produce RadiatorValveVariant, and an ID not listed falls back to
        /// ThreePortValveVariant. Without a class ID, the clone keeps this variant's ClassID. T is
        /// never used, and updateAfterRead is not passed on, so the base default applies.
        /// </summary>
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            if (cloneClassID != null)
            {
                switch (cloneClassID)
                {
                    case cid.COTHER_PIPE_COMPONENT: return base.Clone<OtherPipeComponentVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.COTHERVALVE: return base.Clone<OtherValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CRADIATOR_VALVE: return base.Clone<RadiatorValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CHANDLING_VALVE:
                        return base.Clone<RadiatorValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CSTOPVALVE: return base.Clone<StopValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CBALANCE_VALVE: return base.Clone<BalancingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CTHREEPORTVALVE: return base.Clone<ThreePortValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CMIXINGVALVE: return base.Clone<MixingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                }

                return base.Clone<ThreePortValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
            }

            return base.Clone<ThreePortValveVariant>(selectedAttributes, ClassID, selectedDatasets);
        }
    }
}
