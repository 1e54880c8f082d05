/*
 * Models a pipe component variant that adds a "DpCurve" key to the base pressure attributes and a
 * Pressure dataset, except for expansion vessels and accumulators. After a read, the base work
 * runs first and then the DP curve list is built. Before a save, the method fills the connection
 * port sizes from the "L" dimension. It then clears the DP curve when both values are -999 or the
 * device is a vessel or accumulator, and resets their HnDeviceDimData. Connection port sizes and
 * DN are updated last. Clone picks the variant type from the requested class ID.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Utils;
using static RenroTo.Models.OverridedMagiQpd.ADpCurvesPiping;
using static RenroTo.Models.Products.OtherPipeComponentProduct;

#endregion

namespace RenroTo.Models.Variants
{
    public class OtherPipeComponentVariant : PipeComponentVariant
    {
        public OtherPipeComponentVariant() => ADpCurvesPipings = new List<ADpCurvesPiping>();

        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                var retDict = new Dictionary<Dataset, List<string>>();

                // Base entries come first; Pressure is added afterwards, so a Parent that is not
                // an OtherPipeComponentProduct (the `as` cast gives null) still gets the Pressure
                // dataset.
                base.AvailableDatasets.ForEach(x => { retDict.Add(x.Key, x.Value); });

                var product = Parent as OtherPipeComponentProduct;
                if (product == null || (product.DeviceType != ComponentDeviceType.ExpansionVessel && product.DeviceType != ComponentDeviceType.Accumulator))
                {
                    retDict.Add(Dataset.Pressure, PressureAttributes);
                }
                return retDict;
            }
        }

        public override List<string> PressureAttributes
        {
            get
            {
                var keys = new List<string>();

                base.PressureAttributes.ForEach(x => { keys.Add(x); });
                // "DpCurve" is always appended after the base keys, so it is the last entry.
                keys.Add("DpCurve");

                return keys;
            }
        }

        public override void VariantUpdateAfterRead()
        {
            base.VariantUpdateAfterRead();

            // Runs after the base update so the curve list is built on attributes the base has
            // already refreshed.
            InitializeDpCurvesPipeComponentList();
        }

        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();

            ProductAttribute attribute;

            // The attribute may be missing; the later `?.SetValue` then skips the write instead of
            // failing.
            TryGetAttribute(CommonUtils.GetName(new { ConnectionPortSizes }), out attribute);

            #region ExpansionVessel and Accumulator

            // A direct cast: unlike AvailableDatasets, this path requires Parent to be an
            // OtherPipeComponentProduct and throws otherwise.
            var product = (OtherPipeComponentProduct)Parent;

            var attValue = new List<short>();
            var dimensions = Dimensions;
            if (dimensions.Any(x => x.Name == "L") && product.DeviceTypeDictionary.ContainsKey(product.DeviceType))
            {
                // Port sizes are stored as the pair [device-type code, truncated length]; they are
                // only written when an "L" dimension exists and the device type (not UNKNOWN) has a
                // code.
                attValue.Add(product.DeviceTypeDictionary[product.DeviceType]);
                float length;
                // If "L" fails to parse, length stays 0, so the stored pair ends in 0. The parse
                // follows the current culture.
                float.TryParse(dimensions.FirstOrDefault(x => x.Name.Equals("L"))?.Value, out length);
                // Math.Truncate rounds toward zero: "12.9" gives 12 and "-3.7" gives -3.
                attValue.Add((short)Math.Truncate((double)length));

                attribute?.SetValue(attValue);
            }

            #region DpCurvePiping

            TryGetAttribute((short)DpCurvesPipingAttributes.Dp_Qv_CurvePiping, out var attDpCurvePiping);

            DpCurve dpCurve = null;
            if (attDpCurvePiping != null)
            {
                // The "DpCurve" entry is read only when the numeric Dp_Qv_CurvePiping attribute
                // exists; otherwise dpCurve stays null and nothing is cleared.
                dpCurve = Attributes["DpCurve"].GetValue<object>() as DpCurve;
            }

            // `&&` binds tighter than `||`, so a non-null curve is cleared when both Dp and Qv
            // equal -999, or when the device is an expansion vessel or accumulator.
            if (dpCurve != null &&
                (dpCurve.Dp == -999f && dpCurve.Qv == -999f ||
                 ((OtherPipeComponentProduct)Parent).DeviceType == ComponentDeviceType.ExpansionVessel ||
                 ((OtherPipeComponentProduct)Parent).DeviceType == ComponentDeviceType.Accumulator))
            {
                Attributes["DpCurve"].SetValue<object>(null);
            }

            #endregion

            #region HnDeviceDimData

            if (((OtherPipeComponentProduct)Parent).DeviceType == ComponentDeviceType.ExpansionVessel ||
                ((OtherPipeComponentProduct)Parent).DeviceType == ComponentDeviceType.Accumulator)
            {
                // This replaces any stored data with a default HnDeviceDimData. Unlike
                // initialization, it does not set DpMin to 1.0.
                Attributes["HnDeviceDimData"].SetValue<object>(new HnDeviceDimData());
            }

            #endregion

            #endregion

            // this method is added here because in order to get right values of ConnectionPortSizes and DN, it must be called after everything is set
            UpdateConnectionPortSizesAndDN();
        }

        public override void ClassSpecificInitializationOfVariant()
        {
            UpdateDimensionsFromQmodelParams(true);

            #region Init Dp_Qv_CurvePiping

            ProductAttribute attribute;

            TryGetAttribute(CommonUtils.GetName(new { Dp_Qv_CurvePiping }), out attribute);
            // The attribute is filled only when empty, so values already loaded are kept.
            if (attribute != null && attribute.GetValue<object>() == null)
            {
                attribute.SetValue<object>(new DpCurve());
            }

            #endregion

            #region Init HnDeviceDimData

            TryGetAttribute(CommonUtils.GetName(new { HnDeviceDimDataPiping }), out attribute);
            if (attribute != null && attribute.GetValue<object>() == null)
            {
                // New dimension data starts with DpMin 1.0 rather than the default.
                attribute.SetValue<object>(new HnDeviceDimData{ DpMin = 1.0f });
            }

            #endregion
        }

        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null,
            uint? cloneClassID = null,
            List<Dataset> selectedDatasets = null,
            bool updateAfterRead = true)
        {
            // Given an ID, the clone type follows it. Radiator and handling valves both become
            // RadiatorValveVariant. Unlisted IDs fall back to OtherPipeComponentVariant but keep
            // the requested ID.
            if (cloneClassID != null)
            {
                switch (cloneClassID)
                {
                    case cid.COTHER_PIPE_COMPONENT:
                        return base.Clone<OtherPipeComponentVariant>(selectedAttributes, cloneClassID,
                            selectedDatasets);

                    case cid.COTHERVALVE:
                        return base.Clone<OtherValveVariant>(selectedAttributes,
                            cloneClassID, selectedDatasets);

                    case cid.CRADIATOR_VALVE:
                    case cid.CHANDLING_VALVE:
                        return base.Clone<RadiatorValveVariant>(selectedAttributes,
                            cloneClassID, selectedDatasets);

                    case cid.CSTOPVALVE:
                        return base.Clone<StopValveVariant>(selectedAttributes, cloneClassID,
                            selectedDatasets);

                    case cid.CBALANCE_VALVE:
                        return base.Clone<BalancingValveVariant>(selectedAttributes,
                            cloneClassID, selectedDatasets);

                    case cid.CTHREEPORTVALVE:
                        return base.Clone<ThreePortValveVariant>(selectedAttributes,
                            cloneClassID, selectedDatasets);

                    case cid.CMIXINGVALVE:
                        return base.Clone<MixingValveVariant>(selectedAttributes, cloneClassID,
                            selectedDatasets);
                }

                return base.Clone<OtherPipeComponentVariant>(selectedAttributes, cloneClassID,
                    selectedDatasets);
            }

            // Without a requested ID the clone keeps this variant's own ClassID.
            return base.Clone<OtherPipeComponentVariant>(selectedAttributes, ClassID,
                selectedDatasets);
        }
    }
}
