/*
 * Adds pressure-curve handling and valve-type bookkeeping to a balancing valve variant. The parent
 * BalancingValveProduct holds the shared SelectedValveType and IsInterpolationAllowed. After a
 * read, the first variant sets them from its HnDeviceDimData and vendor parameters, and the
 * aDpCurves array is loaded into the editable ADpCurvesPipingList sorted by Kv. Before a save the
 * data flows back: the valve type goes into HnDeviceDimData, its min and max flow are copied into
 * QvDpLimits, and the list is written back as an aDpCurves array, where an automatic balancing
 * valve stores a fixed curve ahead of the user's one.
 */
using RenroTo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;

namespace RenroTo.Models.Variants
{
    public class BalancingValveVariant : PipeComponentVariant
    {
        /// <summary>
        /// Editable curve entries mirrored from the aDpCurves attribute; the list starts empty and
        /// is replaced whenever a stored aDpCurves value is read.
        /// </summary>
        public List<ADpCurvesPiping> ADpCurvesPipingList { get; set; }

        public BalancingValveVariant() : base()
        {
            ADpCurvesPipingList = new List<ADpCurvesPiping>();
        }

        // Property that returns the list of datasets that are used to for selection table dropdowns
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                // Builds a new dictionary on each get, holding the base entries plus Pressure
                // mapped to PressureAttributes, whose contents depend on the current
                // HnDeviceDimData Func.
                Dictionary<Dataset, List<string>> dynamicAvailableDatasets = new Dictionary<Dataset, List<string>>();
                base.AvailableDatasets.ForEach(x => dynamicAvailableDatasets.Add(x.Key, x.Value));


                // Add Pressure dataset as it is not defined directly as pressure attribute in magiQ
                dynamicAvailableDatasets.Add(Dataset.Pressure, PressureAttributes);
                return dynamicAvailableDatasets;
            }
        }

        /// <summary>
        /// Returns a copy of the base list with the same entries.
        /// </summary>
        public override List<string> DiagramLimitAttributes
        {
            get
            {
                List<string> attributes = new List<string>();
                base.DiagramLimitAttributes.ForEach(x => attributes.Add(x));
                return attributes;
            }
        }

        /// <summary>
        /// Lists the base attributes plus aDpCurves, then one more name chosen by the
        /// HnDeviceDimData Func: 40 adds PressureRange, 30 adds QvDpLimits and 50 adds
        /// ConstPressureValve. A missing value or any other code adds nothing. Example: Func 30
        /// gives the base names, aDpCurves and QvDpLimits.
        /// </summary>
        public override List<string> PressureAttributes
        {
            get
            {
                List<string> attributes = new List<string>();
                base.PressureAttributes.ForEach(x => attributes.Add(x));
                attributes.Add("aDpCurves");

                HnDeviceDimData hndevicedata = this.Attributes["HnDeviceDimData"].GetValue<HnDeviceDimData>();
                if (hndevicedata?.Func == 40)
                {
                    attributes.Add("PressureRange");
                }
                if (hndevicedata?.Func == 30)
                {
                    attributes.Add("QvDpLimits");
                }
                if (hndevicedata?.Func == 50)
                {
                    attributes.Add("ConstPressureValve");
                }

                return attributes;
            }
        }

        /// <summary>
        /// The valve type must be set on the parent before the curve list is built, because
        /// InitializeADpCurvesPipingList and ADpCurvesPipingArrayToList branch on
        /// SelectedValveType.
        /// </summary>
        public override void VariantUpdateAfterRead()
        {
            base.VariantUpdateAfterRead();

            DefineValveTypeFromFirstVariant();
            InitializeADpCurvesPipingList();
        }

        /// <summary>
        /// Variant-specific attributes are written first and the base save step runs last, so it
        /// sees the updated HnDeviceDimData, QvDpLimits and aDpCurves values;
        /// ADpCurvesPipingListToArray depends on the parent's SelectedValveType.
        /// </summary>
        public override void VariantUpdateBeforeSave()
        {
            UpdateConnectionPortSizesAndDN();

            SetValveTypeToHnDeviceDimData();
            SetMinAndMaxFlow();
            ADpCurvesPipingListToArray();

            base.VariantUpdateBeforeSave();
        }

        /// <summary>
        /// Seeds a new variant's HnDeviceDimData and vendor parameters from the parent's selected
        /// valve type; each valve-type branch returns, so only one of them applies.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            UpdateDimensionsFromQmodelParams(true);

            // Initialize hn_device_dimData
            BalancingValveProduct balancingValve = this.Parent as BalancingValveProduct;
            ProductAttribute hndevicedata;
            this.TryGetAttribute(CommonUtils.GetName<HnDeviceDimData>(x => x.Func), out hndevicedata);

            // For a pressure independent valve, the vendor parameters are set either to
            // interpolate (1.0 with limit 0) or to stop at maximum flow (0 with limit 0.2).
            // HnDeviceDimData with Func 30 is created only when no value is stored, so an existing
            // value is kept.
            if (balancingValve != null && balancingValve.SelectedValveType == BalancingValveProduct.ValveType.PressureIndependentValve)
            {
                if (balancingValve.IsInterpolationAllowed)
                    this.UpdateCartridgeSettingsForVendorParams(1.0f, 0);
                else
                    this.UpdateCartridgeSettingsForVendorParams(0, 0.2f);

                if (hndevicedata != null && hndevicedata.GetValue<object>() == null)
                {
                    hndevicedata.SetValue<object>(new HnDeviceDimData()
                    {
                        DpMin = 1.0f,
                        Func = 30
                    });
                }
                return;
            }

            // For a constant pressure valve, HnDeviceDimData is replaced with Func 50 even when a
            // value already exists.
            if (balancingValve != null && balancingValve.SelectedValveType == BalancingValveProduct.ValveType.ConstantPressureValve)
            {
                hndevicedata.SetValue<object>(new HnDeviceDimData()
                {
                    DpMin = 1.0f,
                    Func = 50
                });
                return;
            }

            // Any other valve type, or a parent that is not a BalancingValveProduct, gets Func 20
            // when no value is stored.
            if (hndevicedata != null && hndevicedata.GetValue<object>() == null)
            {
                hndevicedata.SetValue<object>(new HnDeviceDimData()
                {
                    DpMin = 1.0f,
                    Func = 20
                });
            }
        }

        /// <summary>
        /// Loads aDpCurves into ADpCurvesPipingList and sorts it by Kv in ascending order; constant
        /// pressure valves and parents that are not a BalancingValveProduct are skipped. Sorting
        /// happens only when the first entry's Kv is not empty, and Clear plus AddRange keeps the
        /// same list instance, so existing references see the new order.
        /// </summary>
        public void InitializeADpCurvesPipingList()
        {
            BalancingValveProduct balancingValve = this.Parent as BalancingValveProduct;
            if (balancingValve != null && balancingValve.SelectedValveType != BalancingValveProduct.ValveType.ConstantPressureValve)
            {
                ProductAttribute aDpCurvesPipingListAttribute;
                this.TryGetAttribute("aDpCurves", out aDpCurvesPipingListAttribute);
                if (aDpCurvesPipingListAttribute != null)
                {
                    this.ADpCurvesPipingArrayToList(aDpCurvesPipingListAttribute);

                    if (ADpCurvesPipingList != null && ADpCurvesPipingList.Count > 0 && !ADpCurvesPipingList[0].Kv.Equals(string.Empty))
                    {
                        List<ADpCurvesPiping> tempList = new List<ADpCurvesPiping>();
                        tempList.AddRange(ADpCurvesPipingList.OrderBy(x => x.KvAsDouble));
                        ADpCurvesPipingList.Clear();
                        ADpCurvesPipingList.AddRange(tempList);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds ADpCurvesPipingList from the attribute's ADpCurves array, passing each entry's
        /// a, Qv and Dp together with the variant's diameter. When the attribute has no value set,
        /// the list is left as it was.
        /// </summary>
        public void ADpCurvesPipingArrayToList(ProductAttribute attribute)
        {
            List<ADpCurvesPiping> tempList = new List<ADpCurvesPiping>();
            if (attribute.IsValueSet)
            {
                BalancingValveProduct balancingValve = this.Parent as BalancingValveProduct;
                // An automatic balancing valve keeps a single entry. It uses element 1 when the
                // array has two or more elements, which matches the fixed curve that
                // MoveADpCurvesPipingToADpCurves writes at element 0; otherwise it uses element 0.
                // An element that is not an ADpCurves yields no entry.
                if (balancingValve != null && balancingValve.SelectedValveType == BalancingValveProduct.ValveType.AutomaticBalancingValve)
                {
                    object[] values = attribute.GetValue<object[]>();
                    if (values != null)
                    {
                        // To fix bugged data set. Second id where it is needed for balancing valve.
                        ADpCurves adpCurve;
                        if (values.Length > 1)
                            adpCurve = values[1] as ADpCurves;
                        else
                            adpCurve = values[0] as ADpCurves;

                        if (adpCurve != null)
                        {
                            ADpCurvesPiping aDpCurvesPiping = new ADpCurvesPiping(adpCurve.a, adpCurve.Qv, adpCurve.Dp, GetDiameter());
                            tempList.Add(aDpCurvesPiping);
                        }
                    }
                }
                else
                {
                    // Other valve types convert every stored curve, in stored order.
                    foreach (ADpCurves adpCurve in attribute.GetValue<object[]>())
                    {
                        ADpCurvesPiping aDpCurvesPiping = new ADpCurvesPiping(adpCurve.a, adpCurve.Qv, adpCurve.Dp, GetDiameter());
                        tempList.Add(aDpCurvesPiping);
                    }
                }
                ADpCurvesPipingList = tempList;
            }
        }

        /// <summary>
        /// Chooses the clone's variant class from cloneClassID. Radiator and handling valve IDs
        /// both map to RadiatorValveVariant, and the balancing valve ID or an unknown ID gives a
        /// BalancingValveVariant. Without a class ID, the clone is a BalancingValveVariant carrying
        /// this variant's own ClassID.
        /// </summary>
        public override Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = default(uint?),
                                List<Dataset> selectedDatasets = null, bool updateAfterRead = true)
        {
            if (cloneClassID != null)
            {
                switch (cloneClassID)
                {
                    // Other
                    case cid.COTHER_PIPE_COMPONENT:
                        return base.Clone<OtherPipeComponentVariant>(selectedAttributes, cloneClassID, selectedDatasets);

                    // OtherValveVariant
                    case cid.COTHERVALVE:
                        return base.Clone<OtherValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);

                    // Radiatorvalves
                    case cid.CRADIATOR_VALVE:
                        return base.Clone<RadiatorValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    case cid.CHANDLING_VALVE:
                        return base.Clone<RadiatorValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    // StopValveVariant
                    case cid.CSTOPVALVE:
                        return base.Clone<StopValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    // BalancingValveVariant
                    case cid.CBALANCE_VALVE:
                        return base.Clone<BalancingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    // ThreePortValveVariant
                    case cid.CTHREEPORTVALVE:
                        return base.Clone<ThreePortValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                    // MixingValveVariant
                    case cid.CMIXINGVALVE:
                        return base.Clone<MixingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);

                    default:
                        return base.Clone<BalancingValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
                }
            }

            return base.Clone<BalancingValveVariant>(selectedAttributes, this.ClassID, selectedDatasets);
        }

        /// <summary>
        /// Sorts ADpCurvesPipingList by Kv, converts it to ADpCurves and stores the array in
        /// aDpCurves. An automatic balancing valve needs both the fixed curve and the user curve,
        /// so with fewer than two converted entries the attribute is cleared instead. Other valve
        /// types store whatever was converted, even an empty array, and a null list also yields an
        /// empty array.
        /// </summary>
        private void ADpCurvesPipingListToArray()
        {
            List<ADpCurves> curvesList = new List<ADpCurves>();

            if (ADpCurvesPipingList != null)
            {
                // order by kv
                List<ADpCurvesPiping> tempList = new List<ADpCurvesPiping>();
                tempList.AddRange(ADpCurvesPipingList.OrderBy(x => x.KvAsDouble));

                this.ADpCurvesPipingList.Clear();
                this.ADpCurvesPipingList.AddRange(tempList);

                this.MoveADpCurvesPipingToADpCurves(curvesList);
            }

            ProductAttribute adpCurvesAttribute;
            if (this.TryGetAttribute("aDpCurves", out adpCurvesAttribute))
            {
                if (((BalancingValveProduct)this.Parent).SelectedValveType == BalancingValveProduct.ValveType.AutomaticBalancingValve && curvesList.Count < 2)
                {
                    adpCurvesAttribute.Clear();
                    return;
                }
                adpCurvesAttribute.SetValue<object[]>(curvesList.ToArray());
            }
        }

        /// <summary>
        /// Appends converted curves to the list passed in; entries whose a, Dp or Qv equals -999
        /// are left out.
        /// </summary>
        public void MoveADpCurvesPipingToADpCurves(List<ADpCurves> adpCurvesList)
        {
            // For an automatic balancing valve, only the first list entry is used, written with a
            // = 1 after a fixed curve with a 0, Qv 0.0001 and Dp 100. Both curves are added
            // together or neither is; for example, a first entry with Qv 0.5 and Dp 20 gives [(a
            // 0, Qv 0.0001, Dp 100), (a 1, Qv 0.5, Dp 20)].
            if (((BalancingValveProduct)this.Parent).SelectedValveType == BalancingValveProduct.ValveType.AutomaticBalancingValve)
            {
                ADpCurves curve = new ADpCurves()
                {
                    a = 0,
                    Qv = 0.0001f,
                    Dp = 100
                };

                if (ADpCurvesPipingList.Count > 0)
                {
                    ADpCurves curve2 = new ADpCurves()
                    {
                        a = 1,
                        Dp = ADpCurvesPipingList[0].DpAsFloat,
                        Qv = ADpCurvesPipingList[0].QvAsFloat
                    };

                    if (curve2.a != -999 && curve2.Dp != -999 && curve2.Qv != -999)
                    {
                        adpCurvesList.Add(curve);
                        adpCurvesList.Add(curve2);
                    }
                }
            }
            else
            {
                // Other valve types keep one curve per entry, in the sorted order, and take a from
                // the entry as well.
                foreach (ADpCurvesPiping adpCurvePiping in ADpCurvesPipingList)
                {
                    ADpCurves curve = new ADpCurves()
                    {
                        a = adpCurvePiping.AAsFloat,
                        Dp = adpCurvePiping.DpAsFloat,
                        Qv = adpCurvePiping.QvAsFloat
                    };

                    if (curve.a != -999 && curve.Dp != -999 && curve.Qv != -999)
                    {
                        adpCurvesList.Add(curve);
                    }
                }
            }
        }

        // We want that only first variant that is created will determine the type of the valve
        // If there are variants created previously clone the value from first of the list
        public void DefineValveTypeFromFirstVariant(bool templateProduct = false)
        {
            // The value -1 marks a parent that is not a BalancingValveProduct, so only the
            // templateProduct flag can pass the check below.
            int variantCount = -1;
            if (this.Parent != null && this.Parent is BalancingValveProduct)
            {
                variantCount = ((BalancingValveProduct)this.Parent).Variants.Count;
            }

            // Template product may contain variants
            // By default it contains 0 variants
            if (variantCount == 0 || templateProduct || (variantCount > 0 && (((BalancingValveProduct)this.Parent)?.Variants[0]) == this))
            {
                // This runs when the parent has no variants yet, when templateProduct is set, or
                // when this variant is Variants[0]; later variants leave the parent's valve type
                // untouched.
                ProductAttribute hndevicedataAttribute;
                this.TryGetAttribute("HnDeviceDimData", out hndevicedataAttribute);
                HnDeviceDimData hndevicedata = (HnDeviceDimData)hndevicedataAttribute?.GetValue<object>();

                if (hndevicedata != null)
                {
                    BalancingValveProduct parent = (BalancingValveProduct)this.Parent;
                    // HnDeviceDimData.Func is cast straight to ValveType, so the stored Func code
                    // is the enum value; SetValveTypeToHnDeviceDimData does the reverse cast.
                    parent.SelectedValveType = (BalancingValveProduct.ValveType)hndevicedata.Func;
                    if (parent.SelectedValveType == BalancingValveProduct.ValveType.PressureIndependentValve)
                    {
                        // Interpolation is read from vendor parameter [1]. A missing list gives
                        // false; in a three-entry list, 0 gives false and 1 gives true. Any other
                        // length or value leaves the flag as it was. Example: [103, 1, 0] allows
                        // interpolation.
                        List<float> qpdVendorParams = Attributes["qpdVendorParams"].GetValue<List<float>>();
                        if (qpdVendorParams == null)
                            parent.IsInterpolationAllowed = false;
                        else if (qpdVendorParams.Count == 3)
                        {
                            if (qpdVendorParams[1] == 0f)
                            {
                                parent.IsInterpolationAllowed = false;
                            }
                            else if (qpdVendorParams[1] == 1f)
                            {
                                parent.IsInterpolationAllowed = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets vendor parameters [1] and [2] and writes the list back. A missing list, or one
        /// without exactly three entries, is first replaced by 103, 0, 0, so its design Dp becomes
        /// 103; for example, (0, 0.2) on an empty attribute stores [103, 0, 0.2].
        /// </summary>
        public void UpdateCartridgeSettingsForVendorParams(float adjustment, float limitQv)
        {
            ProductAttribute qpdVendorParamsAttribute = this.Attributes["qpdVendorParams"];
            List<float> qpdVendorParams = qpdVendorParamsAttribute.GetValue<List<float>>();
            // List defines maximun of three float parameters
            // First value is desing Dp
            // Second value defines the behaviour close to maximum flow rate 1=can interpolate 0=stops at maximum flow rate
            // Third value defines the Qv limit that user can select. Normally stops = 0.2
            // (cartridge is safe valid between 20% of Qmax to max 120%) Other values not supported.

            if (qpdVendorParams == null || qpdVendorParams.Count != 3)
                qpdVendorParams = new List<float>() { 103.0f, 0, 0 };

            qpdVendorParams[1] = adjustment;
            qpdVendorParams[2] = limitQv;

            qpdVendorParamsAttribute.SetValue(qpdVendorParams);
        }

        /// <summary>
        /// Copies the parent's SelectedValveType into HnDeviceDimData.Func on the object the
        /// attribute returns, without calling SetValue; nothing happens when the attribute or its
        /// value is missing.
        /// </summary>
        private void SetValveTypeToHnDeviceDimData()
        {
            ProductAttribute hndevicedataAttribute;
            this.TryGetAttribute(CommonUtils.GetName<HnDeviceDimData>(x => x.Func), out hndevicedataAttribute);
            if (hndevicedataAttribute != null)
            {
                HnDeviceDimData hndevicedata = (HnDeviceDimData)hndevicedataAttribute.GetValue<object>();
                if (hndevicedata != null)
                {
                    BalancingValveProduct parent = (BalancingValveProduct)this.Parent;
                    hndevicedata.Func = (short)parent.SelectedValveType;
                }
            }
        }

        /// <summary>
        /// Copies QvMin and QvMax from HnDeviceDimData into the QvDpLimits value's qvmin and qvmax.
        /// It does nothing unless both attributes exist and hold values, and it changes the
        /// returned object without calling SetValue.
        /// </summary>
        private void SetMinAndMaxFlow()
        {
            ProductAttribute hndevicedataAttribute;
            TryGetAttribute(CommonUtils.GetName<HnDeviceDimData>(x => x.Func), out hndevicedataAttribute);
            if (hndevicedataAttribute != null)
            {
                HnDeviceDimData hndevicedata = (HnDeviceDimData)hndevicedataAttribute.GetValue<object>();
                if (hndevicedata != null)
                {
                    ProductAttribute qvDpLimitAttribute;
                    TryGetAttribute(CommonUtils.GetName<QvDpLimits>(x => x.qvmin), out qvDpLimitAttribute);
                    if (qvDpLimitAttribute != null)
                    {
                        QvDpLimits qvdplimits = (QvDpLimits)qvDpLimitAttribute.GetValue<object>();
                        if (qvdplimits != null)
                        {
                            qvdplimits.qvmin = hndevicedata.QvMin;
                            qvdplimits.qvmax = hndevicedata.QvMax;
                        }
                    }
                }
            }
        }
    }
}
