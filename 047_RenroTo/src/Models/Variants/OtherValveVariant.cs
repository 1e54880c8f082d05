/*
 * Describes an other-valve pipe component variant that adds pressure and power datasets to the
 * pipe component ones. It also keeps its DpCurve, HnDeviceDimData and DN attributes consistent.
 * Initialization seeds empty DpCurve and HnDeviceDimData values, and reading rebuilds the pipe
 * component Dp curve list from DpCurve. Saving rewrites DN from the device type and L dimension,
 * drops a DpCurve holding the -999 values, and refreshes the port sizes and the DN inside
 * HnDeviceDimData. Cloning selects a concrete valve variant type from a class ID.
 */
using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Utils;

namespace RenroTo.Models.Variants
{
    public class OtherValveVariant : PipeComponentVariant
    {
        #region Overrided properties

        /// <summary>
        /// Inherits the pipe component datasets, which already include DiagramLimits, and adds
        /// Pressure and Power. A repeated key makes Add throw.
        /// </summary>
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                var datasets = new Dictionary<Dataset, List<string>>();

                base.AvailableDatasets.ForEach(x => datasets.Add(x.Key, x.Value));
                datasets.Add(Dataset.Pressure, PressureAttributes);
                datasets.Add(Dataset.Power, PowerAttributes);

                return datasets;
            }
        }

        /// <summary>
        /// Only "DpCurve" is appended to the inherited pressure keys.
        /// </summary>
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

        #endregion

        #region Overrided methods

        /// <summary>
        /// Runs the base update first, then rebuilds ADpCurvesPipings from the DpCurve attribute as
        /// it was read.
        /// </summary>
        public override void VariantUpdateAfterRead()
        {
            base.VariantUpdateAfterRead();

            InitializeDpCurvesPipeComponentList();
        }

        public override void VariantUpdateBeforeSave()
        {
            base.VariantUpdateBeforeSave();
            ProductAttribute att;
            TryGetAttribute(CommonUtils.GetName(new { DN = (short)1110 }), out att);
            // Parent must be an OtherValveProduct; any other parent type makes this cast throw.
            OtherValveProduct comp = (OtherValveProduct)this.Parent;
            List<short> close_and_flow = new List<short>();
            // DN gets the device type code and the truncated L length, or an empty list when there
            // is no L dimension; an unparsable L gives 0. A valve of UNKNOWN type has no code, so
            // its stored DN is left as it is.
            if (Dimensions.Any(x => x.Name == "L") && comp.DeviceTypeDictionary.ContainsKey(comp.DeviceType))
            {
                close_and_flow.Add(comp.DeviceTypeDictionary[comp.DeviceType]);
                var l = Dimensions.FirstOrDefault(x => x.Name.Equals("L"));
                if (l != null)
                {
                    float len;
                    float.TryParse(l.Value, out len);
                    close_and_flow.Add((short)System.Math.Truncate(len));

                }
            }
            if (comp.DeviceTypeDictionary.ContainsKey(comp.DeviceType))
            {
                att.SetValue(close_and_flow);
            }

            // A Dp and Qv of -999 are the values InitializeDpCurvesPipeComponentList uses when no
            // curve exists. A curve holding both is stored as null instead.
            var dpValue = this.Attributes["DpCurve"].GetValue<object>() as DpCurve;
            if (dpValue!=null && dpValue.Dp == -999 && dpValue.Qv == -999)
            {
                this.Attributes["DpCurve"].SetValue<object>(null);
            }

			// Refreshes the connection port sizes and copies the first pipe port size into
			// HnDeviceDimData.DN.
			UpdateConnectionPortSizesAndDN();
		}

        /// <summary>
        /// The dimensions are refreshed first. DpCurve and HnDeviceDimData then get default objects
        /// only when they are empty, so values already set are kept; the new HnDeviceDimData starts
        /// with DpMin 1.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            this.UpdateDimensionsFromQmodelParams(true);
            ProductAttribute att; 
            TryGetAttribute(CommonUtils.GetName(new { DpCurve = (short)1651 }), out att);
            if (att != null && att.GetValue<object>() == null)
            {
                att.SetValue<object>(new DpCurve());
            }
			TryGetAttribute(CommonUtils.GetName(new { HnDeviceDimData = (short)1649 }), out att);
			if (att != null && att.GetValue<object>() == null)
			{
				att.SetValue<object>(new HnDeviceDimData{DpMin = 1});
			}
		}

        #region Create specific new variant

        /// <summary>
        /// Example: a cloneClassID of CSTOPVALVE gives a StopValveVariant. These calls go to
        /// PipeComponentVariant.Clone, which switches on the same class ID again. As a result, a
        /// class ID it knows but this switch lacks, such as CVENTURIVALVE, still ends up as a
        /// VenturiValveVariant. updateAfterRead is not passed on, so the callee's default applies.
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
                    default:
                        return base.Clone<OtherValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                }
            }

            // When no class ID is given, this variant's own ClassID is passed in its place, and T
            // is not used.
            return base.Clone<OtherValveVariant>(selectedAttributes, ClassID, selectedDatasets);
        }

        #endregion

        #endregion
    }
}
