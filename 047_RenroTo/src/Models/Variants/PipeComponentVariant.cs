/*
 * Supports pipe component variants by adding a DiagramLimits dataset keyed by HnDeviceDimData and
 * holding a one-entry Dp curve list built from the DpCurve attribute. It also derives a pipe
 * diameter and the DN in HnDeviceDimData from the connection port sizes. Sizes come from the first
 * port whose ID lies in 300–399, or in 400–499 for DN on mixing valves. Clone maps a requested
 * class ID to the matching valve or pipe component variant type, and OtherValveVariant routes its
 * clones through it.
 */
using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Utils;

namespace RenroTo.Models.Variants
{
    public class PipeComponentVariant : Variant
    {
        #region Constructors

        /// <summary>
        /// The list starts empty and stays empty until InitializeDpCurvesPipeComponentList fills
        /// it.
        /// </summary>
        public PipeComponentVariant()
        {
            ADpCurvesPipings = new List<ADpCurvesPiping>();
        }

        #endregion

        #region Public properties

        public List<ADpCurvesPiping> ADpCurvesPipings { get; set; }

        #endregion

        #region Overrided methods

        /// <summary>
        /// Base datasets plus DiagramLimits, rebuilt on every get; Add throws if the base already
        /// has DiagramLimits.
        /// </summary>
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                var datasets = new Dictionary<Dataset, List<string>>();

                base.AvailableDatasets.ForEach(x =>
                {
                    datasets.Add(x.Key, x.Value);
                });
                datasets.Add(Dataset.DiagramLimits, DiagramLimitAttributes);

                return datasets;
            }
        }

        public override List<string> DiagramLimitAttributes
        {
            get
            {
                var keys = new List<string>();
                base.DiagramLimitAttributes.ForEach(x => keys.Add(x));
                keys.Add("HnDeviceDimData");
                return keys;
            }
        }

        #endregion

        /// <summary>
        /// Initializes the tooldata dpcurvespipingslist.
        /// Forks according to the ToolData type with\without DP points.
        /// </summary>
        public void InitializeDpCurvesPipeComponentList()
        {
            ADpCurvesPipings.Clear();
            // The list always ends with exactly one entry. It is this default, with -999 in the Qv
            // and Dp positions, unless the DpCurve attribute holds a DpCurve, whose Qv and Dp then
            // replace them. Example: no DpCurve value and a pipe port with b 20 gives (1.0, -999,
            // -999, 20).
            ADpCurvesPiping adpCurve = new ADpCurvesPiping(1.0F, -999, -999, GetDiameter());
            ProductAttribute att;
            TryGetAttribute((short)eaid.AttributeID.DpCurve, out att);
            if (att != null)
            {

                if (att.GetValue<object>() != null)
                {
                    // A value of another type becomes null through the as-cast, and the default
                    // entry stays.
                    var dp = att.GetValue<object>() as DpCurve;
                    if (dp != null)
                        adpCurve =  new ADpCurvesPiping(1.0F, dp.Qv, dp.Dp, GetDiameter());
                }
            }
            ADpCurvesPipings.Add(adpCurve);
        }

        /// <summary>
        /// Returns b of the first port with an ID from 300 to 399, in list order, or 0 when there
        /// is none. The mixing valve range used for DN is not applied here.
        /// </summary>
        public double GetDiameter()
        {
            var cps = GetConnectionPortSizeList(false).FindAll(cps1 => cps1.connectionpointID > 299 && cps1.connectionpointID < 400);
            if (cps.Count>0)
                return cps[0].b;
            return 0;

        }

		/// <summary>
		/// When no port falls in the range, HnDeviceDimData is left unchanged.
		/// </summary>
		public void UpdateConnectionPortSizesAndDN()
		{
			// Dn value for hcalc is only appropriate for PipeComponents and resides in HnDeviceDimData DN part - here it is updated just for PipeComponents

			UpdateConnectionPortSizes();

			// for pipe components - the dn is read and calculated from the connection point data with ids 300-399
			var lastConnectionPointIdInPipe = 400;
			// Both bounds are exclusive, so 299 and 400 select IDs 300 through 399.
			var firstConnectionPointIdInPipe = 299;

			// for mixing valve - the dn is read and calculated from the connection point with id=400
			if (ClassID == cid.CMIXINGVALVE)
			{
				// For a mixing valve, the window moves to IDs 400 through 499.
				firstConnectionPointIdInPipe = 399;
				lastConnectionPointIdInPipe = 500;
			}

			// Only the first matching port, in list order, supplies the DN. The short cast drops
			// any fraction in b.
			var cps = GetConnectionPortSizeList(false).FindAll(cps1 => cps1.connectionpointID > firstConnectionPointIdInPipe && cps1.connectionpointID < lastConnectionPointIdInPipe);
			if (cps.Count > 0)
			{
				// get HnDeviceDimData
				ProductAttribute productAttribute;
				TryGetAttribute(CommonUtils.GetName(new { HnDeviceDimData = (short)1649 }), out productAttribute);

				// get HnDeviceDimData.DN
				var hnDeviceDimData = (HnDeviceDimData)productAttribute.GetValue<object>() ?? new HnDeviceDimData();

				// update HnDeviceDimData.DN
				hnDeviceDimData.DN = (short)cps[0].b;

				// update HnDeviceDimData product attribute (later connected with AID 1649 "HnDeviceDimData")
				productAttribute.SetValue<object>(hnDeviceDimData);
			}
		}

		#region Create specific new variant

		/// <summary>
		/// With a class ID, the switch picks the variant type and T is ignored. Unknown IDs give a
		/// plain PipeComponentVariant, and updateAfterRead is not passed on by these calls. Without
		/// a class ID, T and all the arguments go to the base.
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
                    case cid.CHANDLING_VALVE:
                    case cid.CRADIATOR_VALVE:
                        return base.Clone<RadiatorValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CSTOPVALVE:
                        return base.Clone<StopValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CBALANCE_VALVE:
                        return base.Clone<BalancingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CTHREEPORTVALVE:
                        return base.Clone<ThreePortValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CMIXINGVALVE:
                        return base.Clone<MixingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CVENTURIVALVE:
                        return base.Clone<VenturiValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    default:
                        return base.Clone<PipeComponentVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                }
            }

            return base.Clone<T>(selectedAttributes, cloneClassID, selectedDatasets, updateAfterRead);
        }

        #endregion
    }
}
