/*
 * A radiator valve variant whose pressure curves move between a stored array of ADpCurves and an
 * editable list of ADpCurvesPiping rows. After a read, the first variant sets the parent product's
 * interpolation flag from its vendor parameters, and the array becomes a list sorted by Kv. Before
 * a save, the CGAP gap is copied, and the list is written back as an array without rows holding
 * -999. The HnDeviceDimData function code and the flow limits are then refreshed ahead of the base
 * save. Initialization sets the function code and the cartridge vendor parameters from the
 * parent's flags.
 */
using MagiCreate.Utils;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenroTo.Models.Variants
{
    public class RadiatorValveVariant : PipeComponentVariant
    {
        /// <summary>
        /// Starts with an empty list so the list is non-null before any read;
        /// ADpCurvesPipingArrayToList later replaces this instance.
        /// </summary>
        public RadiatorValveVariant() {
            this.ADpCurvesPipingList = new List<ADpCurvesPiping>();
        }
        /// <summary>
        /// Editable rows mirroring the aDpCurves attribute. Their text fields are compared against
        /// the empty string, and their parsed values are used for sorting and saving.
        /// </summary>
        public List<ADpCurvesPiping> ADpCurvesPipingList { get; set; }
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
        /// Returns a new list holding the base keys with nothing added.
        /// </summary>
        public override List<string> DiagramLimitAttributes
        {
            get
            {
                List<string> keys = new List<string>();
                base.DiagramLimitAttributes.ForEach(x => keys.Add(x));

                return keys;
            }
        }
        /// <summary>
        /// Returns the base pressure keys plus "aDpCurves", the attribute this class converts to
        /// and from ADpCurvesPipingList.
        /// </summary>
        public override List<string> PressureAttributes
        {
            get
            {
                List<string> keys = new List<string>();
                base.PressureAttributes.ForEach(x => keys.Add(x));
                keys.Add("aDpCurves");

                return keys;
            }
        }

        /// <summary>
        /// Order matters: the base handling runs first, then the parent's interpolation flag is
        /// set, and then the curve array is loaded into the sorted list.
        /// </summary>
        public override void VariantUpdateAfterRead()
        {
            base.VariantUpdateAfterRead();
            this.DefineValveTypeFromFirstVariant();
            this.InitializeADpCurvesPipingList();
        }
        /// <summary>
        /// Copies the CGAP dimension, writes the curves back, updates the ports, then sets the
        /// function code before copying the flow bounds. The base save runs last, after all of
        /// these.
        /// </summary>
        public override void VariantUpdateBeforeSave()
        {
            this.UpdateConnectorDistance();
            this.ADpCurvesPipingListToArray();
            this.UpdateConnectionPortSizesAndDN();
            this.SetValveTypeToHnDeviceDimData();
            this.SetMinAndMaxFlow();
            base.VariantUpdateBeforeSave();
        }

        /// <summary>
        /// Acts only if HnDeviceDimData exists. A missing value is created with DpMin 1 and the
        /// chosen Func, while an existing object only gets its Func replaced.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            this.UpdateDimensionsFromQmodelParams();

            this.TryGetAttribute(Attribute.ATT_HN_DEVICE_DIM_DATA.GetName(), out ProductAttribute deviceDimAttribute);
            if (deviceDimAttribute != null)
            {
                // The function code is 20 unless the parent is a pressure-independent radiator
                // valve, which gets 30 and has its cartridge parameters set. Those parameters are
                // adjustment 1 with limit 0 when interpolation is allowed, and adjustment 0 with
                // limit 0.2 otherwise.
                short valveType = 20;
                if (this.Parent is RadiatorValveProduct rv && rv.IsPressureIndependentRadiatorValve)
                {
                    valveType = 30;
                    if (rv.IsInterpolationAllowed)
                    {
                        UpdateCartridgeSettingsForVendorParams(1f, 0.0f);
                    } else
                    {
                        UpdateCartridgeSettingsForVendorParams(0f, 0.2f);
                    }
                }
                if (deviceDimAttribute.GetValue<object>() == null)
                {
                    deviceDimAttribute.SetValue<object>(new HnDeviceDimData() { DpMin = 1.0f, Func = valveType });
                }
                else
                {
                    var deviceDimData = deviceDimAttribute.GetValue<HnDeviceDimData>();
                    if (deviceDimData != null)
                    {
                        deviceDimData.Func = valveType;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the array into the list, then sorts it by Kv unless the first row's Kv text is
        /// empty. For example, Kv values 2.5, 0.8, 1.2 end up as 0.8, 1.2, 2.5. Nothing happens
        /// when the attribute is absent.
        /// </summary>
        public void InitializeADpCurvesPipingList()
        {
            this.TryGetAttribute(Attribute.ATT_A_DP_CURVES.GetName(), out ProductAttribute aDpCurves);
            if (aDpCurves != null)
            {
                this.ADpCurvesPipingArrayToList(aDpCurves);
                if (this.ADpCurvesPipingList != null && this.ADpCurvesPipingList.Count > 0 && !this.ADpCurvesPipingList[0].Kv.Equals(String.Empty))
                {
                    // Refilling from a sorted copy keeps the same list object instead of assigning
                    // a new one.
                    var tmpADpCurvesPiping = new List<ADpCurvesPiping>();
                    tmpADpCurvesPiping.AddRange(this.ADpCurvesPipingList.OrderBy(x => x.KvAsDouble));
                    this.ADpCurvesPipingList.Clear();
                    this.ADpCurvesPipingList.AddRange(tmpADpCurvesPiping);
                }
            }
        }
        /// <summary>
        /// Replaces the list with one row per array element, each built with this variant's
        /// diameter. A null array gives an empty list. Each element is cast to ADpCurves, so an
        /// element of any other type throws InvalidCastException.
        /// </summary>
        public void ADpCurvesPipingArrayToList(ProductAttribute attribute)
        {
            var pipingList = new List<ADpCurvesPiping>();
            if (attribute.GetValue<object[]>() != null)
            {
                foreach (ADpCurves adp in attribute.GetValue<object[]>())
                {
                    var ADpCurvesPiping = new ADpCurvesPiping(adp.a, adp.Qv, adp.Dp, this.GetDiameter());
                    pipingList.Add(ADpCurvesPiping);
                }
            }
            this.ADpCurvesPipingList = pipingList;
        }
        /// <summary>
        /// Appends one ADpCurves per row to the caller's list, using the parsed floats. A row is
        /// skipped when its a, Dp or Qv equals -999. For example, a row with Qv -999 is dropped,
        /// while a row with a 0.5, Dp 10 and Qv 120 is added.
        /// </summary>
        public void MoveADpCurvesPipingToADpCurves(List<ADpCurves> adpCurvesList)
        {
            foreach (var adpcPiping in this.ADpCurvesPipingList)
            {
                var newADpCurve = new ADpCurves
                {
                    a = adpcPiping.AAsFloat,
                    Dp = adpcPiping.DpAsFloat,
                    Qv = adpcPiping.QvAsFloat,
                };
                if (newADpCurve.a != -999.0f && newADpCurve.Dp != -999.0f && newADpCurve.Qv != -999.0f)
                {
                    adpCurvesList.Add(newADpCurve);
                }
            }
        }

        /// <summary>
        /// A non-null ID picks the clone type, with CRADIATOR_VALVE and CHANDLING_VALVE both giving
        /// RadiatorValveVariant. An unlisted ID also gives RadiatorValveVariant and is passed on.
        /// With no ID, null is passed on as the class ID.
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
                return base.Clone<RadiatorValveVariant>(selectedAttributes, cloneClassID, selectedDatasets);
            }
            return base.Clone<RadiatorValveVariant>(selectedAttributes, null, selectedDatasets);
        }
        /// <summary>
        /// Sorts by Kv only when every row has non-empty A, Qv, Kv and Zeta text; a single blank
        /// field keeps the current order. A null list writes an empty array, and nothing is written
        /// if the attribute does not exist.
        /// </summary>
        private void ADpCurvesPipingListToArray()
        {
            var aDpCurvesArray = new List<ADpCurves>();
            if (ADpCurvesPipingList != null)
            {
                var allCurvesValid = true;
                foreach (var x in this.ADpCurvesPipingList)
                {
                    if (x.A.Equals(String.Empty) || x.Qv.Equals(String.Empty) || x.Kv.Equals(String.Empty) || x.Zeta.Equals(String.Empty))
                    {
                        allCurvesValid = false;
                    }
                }

                if (allCurvesValid)
                {
                    var tmpADpCurvesPiping = new List<ADpCurvesPiping>();
                    tmpADpCurvesPiping.AddRange(this.ADpCurvesPipingList.OrderBy(x => x.KvAsDouble));
                    this.ADpCurvesPipingList.Clear();
                    this.ADpCurvesPipingList.AddRange(tmpADpCurvesPiping);
                }
                this.MoveADpCurvesPipingToADpCurves(aDpCurvesArray);
            }
            if (this.TryGetAttribute(Attribute.ATT_A_DP_CURVES.GetName(), out ProductAttribute aDpCurvesAttribute))
            {
                aDpCurvesAttribute.SetValue<object[]>(aDpCurvesArray.ToArray());
            }
        }
        /// <summary>
        /// Only the first variant sets the parent's flag. It counts as first when the parent has no
        /// variants yet, when templateProduct is true, or when its ID matches Variants[0]. varId
        /// stays -1 for any other parent, so such a variant passes only through templateProduct.
        /// </summary>
        public void DefineValveTypeFromFirstVariant(bool templateProduct=false)
        {
            var varId = -1;
            if (this.Parent != null && this.Parent is RadiatorValveProduct)
            {
                varId = ((RadiatorValveProduct)this.Parent).Variants.Count;
            }
            if (varId == 0 || templateProduct || (varId > 0 && (((RadiatorValveProduct)this.Parent)?.Variants[0].ID == this.ID))) // we have a new product, the firstVariant
            {
                this.TryGetAttribute(Attribute.ATT_HN_DEVICE_DIM_DATA.GetName(), out ProductAttribute deviceDimAttribute);
                if (deviceDimAttribute?.GetValue<object>() != null)
                {
                    var radiatorValveProduct = (RadiatorValveProduct)this.Parent;
                    if (radiatorValveProduct.IsPressureIndependentRadiatorValve)
                    {
                        // Vendor parameter index 1 decides the flag. Null parameters disallow
                        // interpolation. A three-value list with 0 or 1 at index 1 sets false or
                        // true, so {103, 1, 0} allows it. Any other count or value leaves the flag
                        // unchanged.
                        var tmpQpdVendorParams = this.Attributes["qpdVendorParams"].GetValue<List<float>>();
                        if (tmpQpdVendorParams == null)
                        {
                            radiatorValveProduct.IsInterpolationAllowed = false;
                        } else if (tmpQpdVendorParams.Count == 3)
                        {
                            if (tmpQpdVendorParams[1] == 0.0f)
                            {
                                radiatorValveProduct.IsInterpolationAllowed = false;
                            } else if (tmpQpdVendorParams[1] == 1.0f)
                            {
                                radiatorValveProduct.IsInterpolationAllowed = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes adjustment to index 1 and limitQv to index 2, and keeps index 0. A list that is
        /// missing, or longer than three values after padding, is first replaced by {103, 0, 0}.
        /// </summary>
        public void UpdateCartridgeSettingsForVendorParams(float adjustment, float limitQv)
        {
            var qpdVendorParamsAttrAvailable = this.TryGetAttribute(Attribute.ATT_QPD_VENDOR_PARAMS.GetName(), out ProductAttribute qpdVendorParamsAttr);
            List<float> qpdVendorParams = null;
            if (!qpdVendorParamsAttrAvailable) {
                qpdVendorParamsAttr = new ProductAttribute();
                qpdVendorParams = new List<float>() { 103, 0.0f, 0.0f };
            }
            else
            {
                qpdVendorParams = qpdVendorParamsAttr.GetValue<List<float>>();
                qpdVendorParams.PadToLength(3);
                if (qpdVendorParams == null || qpdVendorParams.Count > 3)
                {
                    qpdVendorParams = new List<float>() { 103, 0.0f, 0.0f };
                }
            }
            qpdVendorParams[1] = adjustment;
            qpdVendorParams[2] = limitQv;
            qpdVendorParamsAttr.SetValue<List<float>>(qpdVendorParams);
        }
        /// <summary>
        /// Unlike UpdateCartridgeSettingsForVendorParams, this writes {103, adjustment, limitQv}
        /// only when the attribute is missing, null or unset, so an existing setting is kept.
        /// </summary>
        public void InitializeCartridgeSettingsForVendorParams(float adjustment, float limitQv)
        {
            var qpdVendorParamsAttrAvailable = this.TryGetAttribute(Attribute.ATT_QPD_VENDOR_PARAMS.GetName(), out ProductAttribute qpdVendorParamsAttr);
            if (!qpdVendorParamsAttrAvailable || qpdVendorParamsAttr == null || !qpdVendorParamsAttr.IsValueSet) {
                if (qpdVendorParamsAttr == null)
                {
                    qpdVendorParamsAttr = new ProductAttribute(); 
                }
                var qpdVendorParams = new List<float>() { 103, 0.0f, 0.0f };
                qpdVendorParams[1] = adjustment;
                qpdVendorParams[2] = limitQv;
                qpdVendorParamsAttr.SetValue<List<float>>(qpdVendorParams);
            }
        }
        public void RemoveVendorParams()
        {
            var qpdVendorParamsAttr = this.Attributes["qpdVendorParams"];
            qpdVendorParamsAttr.Clear();
        }
        /// <summary>
        /// An IsWithoutValve parent gets 10, which overrides the 30 given to a pressure-independent
        /// parent, which in turn overrides the default 20. A null parent keeps 20.
        /// </summary>
        private void SetValveTypeToHnDeviceDimData() {
            this.TryGetAttribute(Attribute.ATT_HN_DEVICE_DIM_DATA.GetName(), out ProductAttribute hnDevicedimData);
            if (hnDevicedimData != null)
            {
                var hnDeviceDimData = hnDevicedimData.GetValue<HnDeviceDimData>();
                if (hnDeviceDimData != null)
                {
                    var radiatorValveProduct = (RadiatorValveProduct)Parent;
                    short valveType = 20;
                    if (radiatorValveProduct != null && radiatorValveProduct.IsPressureIndependentRadiatorValve)
                    {
                        valveType = 30;
                    }
                    if (radiatorValveProduct != null && radiatorValveProduct.IsWithoutValve)
                    {
                        valveType = 10;
                    }
                    hnDeviceDimData.Func = valveType;
                }
            }
        }
        /// <summary>
        /// Copies QvMin and QvMax from HnDeviceDimData into QvDpLimits. An existing limits object
        /// has its fields set directly, while a missing one is created and stored. Nothing happens
        /// if HnDeviceDimData or the limits attribute is absent.
        /// </summary>
        private void SetMinAndMaxFlow() {
            this.TryGetAttribute(Attribute.ATT_HN_DEVICE_DIM_DATA.GetName(), out ProductAttribute hnDevicedimData);
            if (hnDevicedimData != null)
            {
                var hnDeviceDimData = hnDevicedimData.GetValue<HnDeviceDimData>();
                if (hnDeviceDimData != null)
                {
                    this.TryGetAttribute(Attribute.ATT_QV_DP_LIMITS.GetName(), out ProductAttribute qvDpLimitsAttribute);
                    if (qvDpLimitsAttribute != null)
                    {
                        var qvGpLimits = qvDpLimitsAttribute.GetValue<QvDpLimits>();
                        if (qvGpLimits != null)
                        {
                            qvGpLimits.qvmin = hnDeviceDimData.QvMin;
                            qvGpLimits.qvmax = hnDeviceDimData.QvMax;
                        }
                        else
                        {
                            qvGpLimits = new QvDpLimits();
                            qvGpLimits.qvmin = hnDeviceDimData.QvMin;
                            qvGpLimits.qvmax = hnDeviceDimData.QvMax;
                            qvDpLimitsAttribute.SetValue<object>(qvGpLimits);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every dimension whose name contains "CGAP" and whose value parses as a float sets the
        /// connection distance, so with several matches the last one that parses wins. For example,
        /// a CGAP value of "50" sets 50. Parsing uses the current culture.
        /// </summary>
        private void UpdateConnectorDistance()
        {
            if (this.Dimensions != null)
            {
                foreach (var distanceDimension in this.Dimensions)
                {
                    if (distanceDimension.Name.Contains("CGAP"))
                    {
                        var value = 0.0f;
                        if (float.TryParse(distanceDimension.Value, out value))
                        {
                            this.TryGetAttribute(Attribute.ATT_CONNECTION_DISTANCE.GetName(), out ProductAttribute connectionDistAttribute);
                            if (connectionDistAttribute != null)
                            {
                                connectionDistAttribute.SetValue<float>(value);
                            }
                        }
                    }
                }
            }
        }
    }
}
