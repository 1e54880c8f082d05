/*
 * Wraps one variant of a general-ventilation product, whose stored attributes hold arrays of
 * structures, and keeps editable lists beside them. VariantUpdateAfterRead turns the attributes
 * into lists, VariantUpdateBeforeSave writes the lists back, and the Fill methods load both from
 * XML. A short Fnc code inside the AIR_DEVICE_DIM_DATA value drives most behaviour. The boolean
 * properties IsAdjustable, IsTotalPressureDrop, IsUsingFlow, IsSeveralPressurePoints and
 * IsConstantQvDamper read that code and map it to a partner code when set, and each write also
 * copies it into the parent product's CurrentFnc. Adjustable variants take pressure data from
 * ADpCurvesList and a flow calculator; the others use QvDpPointsList with a K value and an
 * exponent. The value -999 marks an unused entry in the lists and is filtered out when they are
 * saved.
 */
using MagiQpdSrv;

using RenroTo.EnumAttributeID;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Utils;

using Qdraw;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RenroTo.Models.Variants
{
    /// <summary>
    /// The list properties are working copies of attributes. They are only consistent with the
    /// stored attributes right after VariantUpdateAfterRead or right after VariantUpdateBeforeSave,
    /// so edits to a list reach the database only through the matching ListToArray method.
    /// </summary>
    public class GeneralVentilationVariant : Variant
    {
        /// <summary>
        /// Creates four of the six lists empty. AdLwList and DLwList stay null until
        /// VariantUpdateAfterRead assigns them, which is why AdLwListToArray and DLwListToArray
        /// test for null first. ADpCurvesList must never be null, because QvDpLwPointsArrayToList
        /// and QvDpLwPointsListToArray call OrderBy on it without checking.
        /// </summary>
        public GeneralVentilationVariant()
            : base()
        {
            ADpCurvesList = new List<ADpCurves>();
            QvDpLwPointsList = new List<QvDpLwPointsGeneral>();
            QvDpPointsList = new List<QvDpPointsExtension>();
            KoctSupplyList = new List<KoctGeneral>();
        }

        #region Properties

        // Modified type of Attribute QVDPPOINTS for Variant for Product GeneralVentilation and MechanicalSmoke
        public List<QvDpPointsExtension> QvDpPointsList { get; set; }

        // Attribute ADPCURVES for Variant
        public List<ADpCurves> ADpCurvesList { get; set; }

        // Attribute QVDPLWPOINTS_FanQAd for Variant for Product GeneralVentilation
        public List<QvDpLwPointsGeneral> QvDpLwPointsList { get; set; }

        // Attribute ADLW for Variant for Product GeneralVentilation
        public List<QvDpLwPointsGeneral> AdLwList { get; set; }

        // Attribute DLW for Variant for Product GeneralVentilation
        public List<QvDpLwPointsGeneral> DLwList { get; set; }

        // Attribute KOCTSUPPLY for Variant for Product GeneralVentilation
        public List<KoctGeneral> KoctSupplyList { get; set; }

        // Helper properties not saved in database
        public bool IsHeating { get; set; }
        /// <summary>
        /// IsHeating and IsCooling are set by DefinePipingProperties from the port pairs 331/361
        /// and 341/371, and are set to true by FillHnDeviceDimensionData and
        /// FillCnDeviceDimensionData. They decide whether the heating and cooling exponents get
        /// defaults and whether ClearUnusedPipingAttributes wipes the matching attributes.
        /// </summary>
        public bool IsCooling { get; set; }

        // Helper properties to set and return specific FNC to AIR_DEVICE_DIM_DATA and hence possibility to handle dimension limitations etc.
        /// <summary>
        /// Description of Fnc:
        /// 10 : volume flow vs total static pressure at one pressure difference => non-adjustable
        /// 11 : volume flow like non-adjustable
        /// 12 : volume flow vs total static pressure in 7 measurements => non-adjustable
        /// 120 : volume flow vs total pressure drop in 1 measurement
        /// 122 : volume flow vs. total pressure drop in 4 measurements
        /// 130 : min/max volume flow inside measurement points
        /// </summary>
        public bool IsAdjustable
        {
            // Reading this property may store a new empty AirDeviceDimData as a side effect,
            // because GetFncFromAirDeviceDimData creates one when the attribute holds no value.
            get
            {
                bool value = false;
                short fnc = GetFncFromAirDeviceDimData(this);
                // Only the codes 20, 22, 120 and 122 count as adjustable, so 130 (constant Qv
                // damper) and every 1x or 11x code read as non-adjustable. DefineIfAdjustable
                // tests the same four codes.
                if (fnc == 20 || fnc == 22 || fnc == 120 || fnc == 122)
                {
                    value = true;
                }
                return value;
            }
            set
            {
                // A code that is not in the switch keeps its value. For example, 130 or 0 stays as
                // it is whichever way the flag is set, but it is still written back.
                short fncOld = GetFncFromAirDeviceDimData(this);
                short fncNew = fncOld;
                if (value)
                {
                    // Example: 111 with true gives 122. Both 10 and 12 become 20, so clearing the
                    // flag again gives 10, not 12. The several-points distinction is lost on the
                    // way through adjustable.
                    switch (fncOld)
                    {
                        case 10:
                        case 12:
                            fncNew = 20;
                            break;
                        case 11:
                            fncNew = 22;
                            break;
                        case 110:
                        case 112:
                            fncNew = 120;
                            break;
                        case 111:
                            fncNew = 122;
                            break;
                    }
                }
                else
                {
                    switch (fncOld)
                    {
                        case 20:
                            fncNew = 10;
                            break;
                        case 22:
                            fncNew = 11;
                            break;
                        case 120:
                            fncNew = 110;
                            break;
                        case 122:
                            fncNew = 111;
                            break;
                    }
                }
                // Called even when fncNew equals fncOld, so each assignment also refreshes the
                // parent's CurrentFnc.
                SetFncToAirDeviceDimData(fncNew);
            }
        }

        /// <summary>
        /// True for 110, 111, 112, 120, 122 and 130. The setter only pairs 10↔110, 11↔111, 20↔120
        /// and 22↔122. So clearing the flag on 112 or 130 leaves the code unchanged, and the getter
        /// still returns true afterwards.
        /// </summary>
        public bool IsTotalPressureDrop
        {
            get
            {
                bool value = false;
                short fnc = GetFncFromAirDeviceDimData(this);
                if (fnc == 110 || fnc == 111 || fnc == 112 || fnc == 120 || fnc == 122 || fnc == 130)
                {
                    value = true;
                }
                return value;
            }
            set
            {
                short fncOld = GetFncFromAirDeviceDimData(this);
                short fncNew = fncOld;
                if (value)
                {
                    switch (fncOld)
                    {
                        case 10:
                            fncNew = 110;
                            break;
                        case 11:
                            fncNew = 111;
                            break;
                        case 20:
                            fncNew = 120;
                            break;
                        case 22:
                            fncNew = 122;
                            break;
                    }
                }
                else
                {
                    switch (fncOld)
                    {
                        case 110:
                            fncNew = 10;
                            break;
                        case 111:
                            fncNew = 11;
                            break;
                        case 120:
                            fncNew = 20;
                            break;
                        case 122:
                            fncNew = 22;
                            break;
                    }
                }
                SetFncToAirDeviceDimData(fncNew);
            }
        }

        /// <summary>
        /// True for 10, 12, 20, 110, 112 and 120, which is the same set that
        /// SetFncToAirDeviceDimData treats as flow codes when it decides on qvmin/qvmax defaults.
        /// The setter pairs each flow code with its partner (10↔11, 110↔111, 20↔22, 120↔122). 12
        /// and 112 have no partner, so clearing the flag leaves them as they are.
        /// </summary>
        public bool IsUsingFlow
        {
            get
            {
                bool value = false;
                short fnc = GetFncFromAirDeviceDimData(this);
                if (fnc == 10 || fnc == 12 || fnc == 110 || fnc == 112 || fnc == 20 || fnc == 120)
                {
                    value = true;
                }
                return value;
            }
            set
            {
                short fncOld = GetFncFromAirDeviceDimData(this);
                short fncNew = fncOld;
                if (value)
                {
                    switch (fncOld)
                    {
                        case 11:
                            fncNew = 10;
                            break;
                        case 111:
                            fncNew = 110;
                            break;
                        case 22:
                            fncNew = 20;
                            break;
                        case 122:
                            fncNew = 120;
                            break;
                    }
                }
                else
                {
                    switch (fncOld)
                    {
                        case 10:
                            fncNew = 11;
                            break;
                        case 110:
                            fncNew = 111;
                            break;
                        case 20:
                            fncNew = 22;
                            break;
                        case 120:
                            fncNew = 122;
                            break;
                    }
                }
                SetFncToAirDeviceDimData(fncNew);
            }
        }
        /// <summary>
        /// Only 12 and 112 read as true. The setter toggles 10↔12 and 110↔112 only.
        /// QvDpPointsListToArray assigns this property on every save, so on an adjustable or
        /// constant-Qv code that assignment changes nothing.
        /// </summary>
        public bool IsSeveralPressurePoints
        {
            get
            {
                bool value = false;
                short fnc = GetFncFromAirDeviceDimData(this);
                if (fnc == 12 || fnc == 112)
                {
                    value = true;
                }
                return value;
            }
            set
            {
                short fncOld = GetFncFromAirDeviceDimData(this);
                short fncNew = fncOld;
                if (value)
                {
                    switch (fncOld)
                    {
                        case 10:
                            fncNew = 12;
                            break;
                        case 110:
                            fncNew = 112;
                            break;
                    }
                }
                else
                {
                    switch (fncOld)
                    {
                        case 12:
                            fncNew = 10;
                            break;
                        case 112:
                            fncNew = 110;
                            break;
                    }
                }
                SetFncToAirDeviceDimData(fncNew);
            }
        }

        /// <summary>
        /// The setter does not look at the current code: true always writes 130 and false always
        /// writes 120. Example: a variant at 10 that is set to false becomes 120, which reads as
        /// adjustable and total pressure drop.
        /// </summary>
        public bool IsConstantQvDamper
        {
            get
            {
                bool value = false;
                short fnc = GetFncFromAirDeviceDimData(this);
                if (fnc == 130)
                {
                    value = true;
                }
                return value;
            }
            set
            {
                if (value)
                {
                    SetFncToAirDeviceDimData(130);
                }
                else
                {
                    SetFncToAirDeviceDimData(120);
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Tests the same four codes as IsAdjustable, but reads the attribute directly. It does not
        /// check the parent product's activity or class and never creates a missing value. A null
        /// value returns false.
        /// </summary>
        public bool DefineIfAdjustable()
        {
            bool value = false;
            ProductAttribute airDimProAt;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.AIR_DEVICE_DIM_DATA)), out airDimProAt);
            AirDeviceDimData airDimData = airDimProAt.GetValue<object>() as AirDeviceDimData;
            if (airDimData != null)
            {
                if (airDimData.Fnc == 20 || airDimData.Fnc == 22 || airDimData.Fnc == 120 || airDimData.Fnc == 122)
                {
                    value = true;
                }
            }
            return value;
        }

        public override void VariantUpdateAfterRead()
        {
            // The base update runs first. UpdatePipingProperties then settles IsHeating and
            // IsCooling, which the exponent defaults at the end of this method depend on.
            base.VariantUpdateAfterRead();

            UpdatePipingProperties();

            ProductAttribute attribute;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.AIR_DEVICE_DIM_DATA)), out attribute);
            // A missing AIR_DEVICE_DIM_DATA value is rebuilt here with a Fnc code taken from the
            // parent product, so the flag properties below have a code to read.
            if (attribute != null && (AirDeviceDimData)attribute.GetValue<object>() == null)
            {
                GeneralVentilationProduct parentProduct = this.Parent as GeneralVentilationProduct;
                if (parentProduct != null)
                {
                    // With several variants, the parent's CurrentFnc is the value last written by
                    // SetFncToAirDeviceDimData, so a new variant inherits its sibling's code.
                    if (parentProduct.Variants.Count > 1)
                    {
                        // More than one variant exist so actual Fnc must be set. 
                        SetFncToAirDeviceDimData(parentProduct.CurrentFnc);
                    }
                    else
                    {
                        // Only one variant = all legacy stuff so default setting is set. 
                        if (parentProduct.CurrentFnc == 0)
                        {
                            // With a single variant and no CurrentFnc yet, the default depends on
                            // the product class: RFI gets 122, GeneralVentilation gets 110, and
                            // any other class gets 111.
                            if (parentProduct.ClassID == (UInt32)ClassIDEnum.RfiProductClassID)
                            {
                                // RFI => 122, 4 point curve
                                SetFncToAirDeviceDimData(122);
                            }
                            else if (parentProduct.ClassID == (UInt32)ClassIDEnum.GeneralVentilationProductClassID)
                            {
                                // General ventilation => 110, 1 point
                                SetFncToAirDeviceDimData(110);
                            }
                            else
                            {
                                // Filtersector => 111, 4 point
                                SetFncToAirDeviceDimData(111);
                            }
                        }
                        else
                        {
                            SetFncToAirDeviceDimData(parentProduct.CurrentFnc);
                        }
                    }
                }
            }
            // Heating and cooling dimension attributes that exist but hold no value get empty data
            // objects, so later code can read them without null checks.
            ProductAttribute hnDimProAt;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.HND_DEVICE_DIM_DATA)), out hnDimProAt);
            if (hnDimProAt != null && hnDimProAt.GetValue<object>() == null)
            {
                HnDeviceDimData hnData = new HnDeviceDimData();
                hnDimProAt.SetValue<object>(hnData);
            }
            ProductAttribute cnDimProAt;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.CND_DEVICE_DIM_DATA)), out cnDimProAt);
            if (cnDimProAt != null && cnDimProAt.GetValue<object>() == null)
            {
                CnDeviceDimData cnData = new CnDeviceDimData();
                cnDimProAt.SetValue<object>(cnData);
            }
            // Only one of the two pressure sources is loaded: non-adjustable codes fill
            // QvDpPointsList, and adjustable codes fill ADpCurvesList. On the non-adjustable path
            // ADpCurvesList keeps its previous contents, which is empty for a newly constructed
            // variant.
            if (!IsAdjustable)
            {
                QvDpPointsArrayToList();
            }
            else
            {
                // ADpCurvesArrayToList reads the attribute value without a null check, so the
                // ADPCURVES attribute must exist on adjustable variants.
                ProductAttribute aDpCurvesProAt;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.ADPCURVES)), out aDpCurvesProAt);
                ADpCurvesArrayToList(aDpCurvesProAt);
            }
            // The sound lists are loaded after ADpCurvesList on purpose: QvDpLwPointsArrayToList
            // uses that list both to derive fan speeds and to choose the sort direction.
            UpdateDNForDeviceDimData();
            ProductAttribute adLwProAt;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.ADLW)), out adLwProAt);
            AdLwList = CommonUtils.AdLwArrayToList(adLwProAt);
            ProductAttribute dLwProAt;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.DLW)), out dLwProAt);
            DLwList = CommonUtils.DLwArrayToList(dLwProAt);
            ProductAttribute koctSupplyProAt;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.HLS_KOCTSUPPLY_PARAMETERS_SE)), out koctSupplyProAt);
            KoctSupplyList = KoctSupplyArrayToList(koctSupplyProAt, FanVariant.DevicePart.Supply);
            ProductAttribute qvdpLwPointsProAt;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QVDPLWPOINTS)), out qvdpLwPointsProAt);
            ProductAttribute soundPointsProAt;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.MCR_SOUNDPOINTS_SE)), out soundPointsProAt);
            // false is passed on to SearchItemRetriever.GetSearchItem, because this call happens
            // while reading rather than before saving.
            bool updateBeforeSave = false;
            QvDpLwPointsList = QvDpLwPointsArrayToList(qvdpLwPointsProAt, soundPointsProAt, updateBeforeSave);

            // Inactive products drop the air exponent attribute. Its name is looked up directly in
            // Attributes, so that key must exist there.
            GeneralVentilationProduct prod = Parent as GeneralVentilationProduct;
            if (prod != null && !prod.IsActive)
            {
                this.Attributes["qpdAirDpExponent"].Clear();
            }
            // Missing or unset heating and cooling exponents get 2.0, the same default that
            // DefineExponent uses for air.
            if (IsHeating)
            {
                ProductAttribute qpdHnExpAttr;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QPDHNEXPONENT)), out qpdHnExpAttr);
                if (qpdHnExpAttr == null)
                {
                    qpdHnExpAttr = new ProductAttribute();
                    float value = 2.0f;
                    qpdHnExpAttr.SetValue<float>(value);
                }
                else
                {
                    if (!qpdHnExpAttr.IsValueSet)
                    {
                        float value = 2.0f;
                        qpdHnExpAttr.SetValue<float>(value);
                    }
                }
            }
            if (IsCooling)
            {
                ProductAttribute qpdCnExpAttr;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QPDCNEXPONENT)), out qpdCnExpAttr);
                if (qpdCnExpAttr == null)
                {
                    qpdCnExpAttr = new ProductAttribute();
                    float value = 2.0f;
                    qpdCnExpAttr.SetValue<float>(value);
                }
                else
                {
                    if (!qpdCnExpAttr.IsValueSet)
                    {
                        float value = 2.0f;
                        qpdCnExpAttr.SetValue<float>(value);
                    }
                }
            }
        }

        public override void VariantUpdateBeforeSave()
        {
            // The order matters. ADpCurvesListToArray sorts ADpCurvesList in place before
            // QvDpLwPointsListToArray reads it. QvDpPointsListToArray may also assign
            // IsSeveralPressurePoints and so change the Fnc code before the remaining attributes
            // are written.
            base.VariantUpdateBeforeSave();
            UpdateDNForDeviceDimData();
            ADpCurvesListToArray();
            QvDpPointsListToArray();
            QvDpLwPointsListToArray();
            AdLwListToArray();
            DLwListToArray();
            KoctSupplyListToArray();
            ProductAttribute dpCurvesProAt;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.DPCURVES)), out dpCurvesProAt);
            // QvDpPointsArrayToList inserts a -999/-999 DpCurve when none exists. If that
            // placeholder is still there at save time, it is replaced by null so no fake point is
            // stored.
            DpCurve dpCurve = dpCurvesProAt?.GetValue<object>() as DpCurve;
            if (dpCurve != null && dpCurve.Dp == -999 && dpCurve.Qv == -999)
            {
                // Default values are -999 so clear empty attribute
                Attributes["DpCurve"].SetValue<object>(null);
            }
        }

        #region Array handling methods

        /// <summary>
        /// QvDpPointsArrayToList is called to coil a single DpCurves attribute to QvDpPoints QvDpPointsList
        /// </summary>
        public void QvDpPointsArrayToList()
        {
            // The list is always rebuilt from scratch, and the data source depends on
            // IsSeveralPressurePoints: the QV_DP_POINTS array for codes 12 and 112, the single
            // DPCURVES point for any other code.
            QvDpPointsList = new List<QvDpPointsExtension>();
            if (IsSeveralPressurePoints)
            {
                ProductAttribute QvDpPointsProAt;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QV_DP_POINTS)), out QvDpPointsProAt);
                if (QvDpPointsProAt != null
                    && QvDpPointsProAt.GetValue<object[]>() != null)
                {
                    foreach (object obj in QvDpPointsProAt.GetValue<object[]>())
                    {
                        // Each array element must be a QvDpPoints, because the cast throws for any
                        // other type.
                        QvDpPointsExtension qvDpPointsExtension = new QvDpPointsExtension((QvDpPoints)obj);
                        QvDpPointsList.Add(qvDpPointsExtension);
                    }
                }
            }
            else
            {
                ProductAttribute dpCurveProAt;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.DPCURVES)), out dpCurveProAt);
                // When the DPCURVES attribute exists, the list always gets exactly one entry. A
                // missing curve becomes -999/-999, so the editor shows an empty row, and
                // QvDpPointsListToArray later drops that row because both values are -999.
                if (dpCurveProAt != null)
                {
                    DpCurve dpCurve = (DpCurve)dpCurveProAt.GetValue<object>();
                    if (dpCurve == null)
                    {
                        dpCurve = new DpCurve();
                        dpCurve.Qv = -999;
                        dpCurve.Dp = -999;
                    }
                    DpCurve qvDpPoint = dpCurve;
                    QvDpPointsExtension qvDpPointsExtension = new QvDpPointsExtension()
                    {
                        Dp = qvDpPoint.Dp,
                        Qv = qvDpPoint.Qv
                    };
                    QvDpPointsList.Add(qvDpPointsExtension);
                }
            }
        }

        /// <summary>
        /// ADpCurvesArrayToList is called to coil an array of ADpCurves attributes into the list 
        /// </summary>
        /// <param name="attribute"></param>
        public void ADpCurvesArrayToList(ProductAttribute attribute)
        {
            // Builds a new list and replaces ADpCurvesList only at the end, so the property is
            // never left half filled. Each element must be a CaDpCurves, and only a, Dp and Qv are
            // copied.
            List<ADpCurves> aDpCurvesArrayToList = new List<ADpCurves>();
            if (attribute.GetValue<object[]>() != null)
            {
                foreach (CaDpCurves caDpCurve in attribute.GetValue<object[]>())
                {
                    ADpCurves retADpCurves = new ADpCurves()
                    {
                        a = caDpCurve.a,
                        Dp = caDpCurve.Dp,
                        Qv = caDpCurve.Qv
                    };
                    aDpCurvesArrayToList.Add(retADpCurves);
                }

            }
            ADpCurvesList = aDpCurvesArrayToList;
        }

        /// <summary>
        /// QvDpLwPointsArrayToList is called to coil attribute arrays into a list
        /// </summary>
        /// <param name="qvdpLwPointsAttribute"></param>
        /// <param name="soundPointsAttribute"></param>
        /// <param name="withUpdateBeforeSave"></param>
        /// <returns></returns>
        public List<QvDpLwPointsGeneral> QvDpLwPointsArrayToList(ProductAttribute qvdpLwPointsAttribute,
            ProductAttribute soundPointsAttribute, bool withUpdateBeforeSave)
        {
            // Builds one QvDpLwPointsGeneral per stored point, with its fan speed set to 0, and
            // then, for adjustable variants, derives each fan speed from a flow calculator. The
            // result is sorted to match the direction of the pressure curves.
            List<QvDpLwPointsGeneral> qvdpLwPointsArrayToList = new List<QvDpLwPointsGeneral>();
            // Sound points are paired with the lw points by position. Point i takes RefLw from
            // sound point i, and points beyond the end of the sound array keep RefLw 0.
            // QvDpLwPointsListToArray writes both arrays in the same order, which keeps this
            // pairing stable.
            bool useOfSoundPoints = (soundPointsAttribute != null) && (soundPointsAttribute.GetValue<object[]>() != null)
                && soundPointsAttribute.GetValue<object[]>().Length > 0;
            if (qvdpLwPointsAttribute != null && qvdpLwPointsAttribute.GetValue<object[]>() != null)
            {
                int i = 0;
                foreach (CQvDpLwPoints cQvDpLwPoints in qvdpLwPointsAttribute.GetValue<object[]>())
                {
                    short refLw = 0;
                    if (useOfSoundPoints
                        && (i < soundPointsAttribute.GetValue<object[]>().Length))
                    {
                        CMcrSoundPointsSupply cMcrSoundPoints = (CMcrSoundPointsSupply)soundPointsAttribute.GetValue<object[]>()[i];
                        refLw = cMcrSoundPoints.RefLw;
                    }
                    QvDpLwPointsGeneral qvDpLwPoints = new QvDpLwPointsGeneral(0, refLw, cQvDpLwPoints.Qv, cQvDpLwPoints.Dp,
                        cQvDpLwPoints.Lw63, cQvDpLwPoints.Lw125, cQvDpLwPoints.Lw250, cQvDpLwPoints.Lw500,
                        cQvDpLwPoints.Lw1000, cQvDpLwPoints.Lw2000, cQvDpLwPoints.Lw4000, cQvDpLwPoints.Lw8000);

                    qvdpLwPointsArrayToList.Add(qvDpLwPoints);
                    i++;
                }
            }
            // Fan speeds are only derived for adjustable codes other than 130. For every other
            // code they stay at the 0 given in the constructor call above.
            if (!IsConstantQvDamper && IsAdjustable)
            {
                SearchItemRetriever searchItemRetriever = new SearchItemRetriever();
                CProductSearch productSearch = null;
                CProductSearchItem productSearchItem = null;
                bool spigotsValidationRequested = false;
                searchItemRetriever.GetSearchItem(this, ref productSearch, ref productSearchItem,
                    spigotsValidationRequested, withUpdateBeforeSave);

                CFlowProductCalculator flowProductCalculator = new CFlowProductCalculator();
                // If getAsFlowProduct returns false, every fan speed stays at 0.
                if (productSearch.getAsFlowProduct(ref productSearchItem, ref flowProductCalculator))
                {
                    double valveKStepCorrDp = 0.0;
                    double valveKStepCorrQv = 0.0;
                    double exponent = 0.0;
                    bool validADpCurves = false;
                    // The first and last curves in list order give two K bounds, each computed as
                    // Dp/100000 divided by (Qv×3.6) raised to the exponent. Example: Dp 200 and Qv
                    // 100 with exponent 2 give 0.002/360² ≈ 1.54e-8. At least two curves are
                    // needed.
                    if (ADpCurvesList != null && ADpCurvesList.Count > 1)
                    {
                        validADpCurves = true;
                        exponent = DefineExponent();
                        double dp1 = ADpCurvesList[0].Dp / 100000.0f;
                        double qv1 = ADpCurvesList[0].Qv * 3.6f;
                        valveKStepCorrDp = dp1 / Math.Pow(qv1, exponent);
                        double dp2 = ADpCurvesList[ADpCurvesList.Count - 1].Dp / 100000.0f;
                        double qv2 = ADpCurvesList[ADpCurvesList.Count - 1].Qv * 3.6f;
                        valveKStepCorrQv = dp2 / Math.Pow(qv2, exponent);
                    }
                    foreach (QvDpLwPointsGeneral qvDpLwPoints in qvdpLwPointsArrayToList)
                    {
                        float outAdjPos = 0f;
                        float dpTot = qvDpLwPoints.DpAsFloat;
                        // getAdjPos expects total pressure, so a static-pressure point is first
                        // converted with dpStToDpTot. The same process id is used for every
                        // calculator call in this file.
                        if (!IsTotalPressureDrop)
                        {
                            flowProductCalculator.dpStToDpTot((processId)10, qvDpLwPoints.QvAsFloat,
                                qvDpLwPoints.DpAsFloat, ref dpTot);
                        }
                        if (flowProductCalculator.getAdjPos((processId)10, qvDpLwPoints.QvAsFloat,
                            dpTot, ref outAdjPos, false))
                        {
                            // The adjustment position is rounded to one decimal, so 37.46 becomes
                            // 37.5.
                            qvDpLwPoints.FanSpeedAsFloat = (float)Math.Round(outAdjPos, 1);
                        }
                        else
                        {
                            // This try to be used if pressure point not achieved and also default pressure curve used
                            double dp = dpTot / 100000.0f; // in bar from Pa
                            double qv = qvDpLwPoints.QvAsFloat * 3.6f; // in m3/h instead of m3/s
                            // When the calculator finds no position, the point's own K decides the
                            // result. Example: Dp 400 and Qv 100 give ≈3.09e-8, which is above the
                            // first-curve bound of 1.54e-8, so the fan speed becomes the first
                            // curve's a. Below the last-curve bound it becomes the last curve's a,
                            // and in between it becomes 99. With fewer than two curves the bounds
                            // and the exponent stay 0, so K equals dp/100000 and only a Dp of
                            // exactly 0 reaches the 99 branch.
                            double valveKStepCorrCurrentValue = dp / Math.Pow(qv, exponent);
                            if (valveKStepCorrCurrentValue > valveKStepCorrDp)
                            {
                                if (validADpCurves)
                                {
                                    qvDpLwPoints.FanSpeedAsFloat = ADpCurvesList[0].a;
                                }
                            }
                            else if (valveKStepCorrCurrentValue < valveKStepCorrQv)
                            {
                                if (validADpCurves)
                                {
                                    qvDpLwPoints.FanSpeedAsFloat = ADpCurvesList[ADpCurvesList.Count - 1].a;
                                }
                            }
                            else
                            {
                                qvDpLwPoints.FanSpeedAsFloat = 99;
                            }
                        }
                    }
                }
            }
            // Sorts by fan speed, ascending when IsPressureCurvesAscending holds and descending
            // otherwise, with ties broken by ascending Qv. This is the same order that
            // QvDpLwPointsListToArray applies.
            if (IsPressureCurvesAscending(ADpCurvesList.OrderBy(c => c.a).ToList()))
            {
                qvdpLwPointsArrayToList = qvdpLwPointsArrayToList.OrderBy(x => x.FanSpeedAsFloat).ThenBy(x => x.QvAsFloat).ToList();
            }
            else
            {
                qvdpLwPointsArrayToList = qvdpLwPointsArrayToList.OrderByDescending(x => x.FanSpeedAsFloat).ThenBy(x => x.QvAsFloat).ToList();
            }
            return qvdpLwPointsArrayToList;
        }

        /// <summary>
        /// UpdateQvDpLwPointsAdj is called when updating the attribute NV_NOISE_LEVEL_QV_DP_LW_POINTS
        /// </summary>
        /// <param name="qvdpLwPointsAttribute"></param>
        /// <param name="soundPointsAttribute"></param>
        /// <param name="withUpdateBeforeSave"></param>
        /// <returns></returns>
        public List<QvDpLwPointsGeneral> UpdateQvDpLwPointsAdj(ProductAttribute qvdpLwPointsAttribute,
            ProductAttribute soundPointsAttribute, bool withUpdateBeforeSave)
        {
            // Same pairing as QvDpLwPointsArrayToList, except that each point keeps the fan speed
            // of the entry at the same index in the current QvDpLwPointsList. That list therefore
            // needs at least as many entries as the attribute array, or the indexer throws.
            List<QvDpLwPointsGeneral> qvdpLwPointsArrayToList = new List<QvDpLwPointsGeneral>();
            bool useOfSoundPoints = (soundPointsAttribute != null) && (soundPointsAttribute.GetValue<object[]>() != null)
                && soundPointsAttribute.GetValue<object[]>().Length > 0;
            if (qvdpLwPointsAttribute != null && qvdpLwPointsAttribute.GetValue<object[]>() != null)
            {
                int i = 0;
                foreach (CQvDpLwPoints cQvDpLwPoints in qvdpLwPointsAttribute.GetValue<object[]>())
                {
                    short refLw = 0;
                    if (useOfSoundPoints
                        && (i < soundPointsAttribute.GetValue<object[]>().Length))
                    {
                        CMcrSoundPointsSupply cMcrSoundPoints = (CMcrSoundPointsSupply)soundPointsAttribute.GetValue<object[]>()[i];
                        refLw = cMcrSoundPoints.RefLw;
                    }
                    QvDpLwPointsGeneral qvDpLwPoints = new QvDpLwPointsGeneral(QvDpLwPointsList[i].FanSpeedAsFloat, refLw, cQvDpLwPoints.Qv, cQvDpLwPoints.Dp,
                        cQvDpLwPoints.Lw63, cQvDpLwPoints.Lw125, cQvDpLwPoints.Lw250, cQvDpLwPoints.Lw500,
                        cQvDpLwPoints.Lw1000, cQvDpLwPoints.Lw2000, cQvDpLwPoints.Lw4000, cQvDpLwPoints.Lw8000);

                    qvdpLwPointsArrayToList.Add(qvDpLwPoints);
                    i++;
                }
            }
            // Dp is then recomputed from each point's fan speed and Qv, so the stored Dp values
            // are replaced.
            UpdateQvDpLwPointsDpAdj(qvdpLwPointsArrayToList, withUpdateBeforeSave);
            return qvdpLwPointsArrayToList;
        }

        /// <summary>
        /// ClassSpecificInitializationOfVariant is a virtual method in base.class Variant and it add special initialization to be done to class Variant.
        /// </summary>
        public override void ClassSpecificInitializationOfVariant()
        {
            // Default values are given only for mandatory attributes and for attributes in creation which is mandatory and not mandatory. 

            ProductAttribute qpdAirExponentAttr;
            // QPDAIREXPONENT is read without a null check, so the attribute must exist. Any unset
            // exponent is given 2.0, but only for heating and cooling when the matching flag is
            // already true.
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QPDAIREXPONENT)), out qpdAirExponentAttr);
            if (!qpdAirExponentAttr.IsValueSet)
            {
                float value = 2.0f;
                qpdAirExponentAttr.SetValue<float>(value);
            }
            if (IsHeating)
            {
                ProductAttribute qpdHnExpAttr;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QPDHNEXPONENT)), out qpdHnExpAttr);
                if (!qpdHnExpAttr.IsValueSet)
                {
                    float value = 2.0f;
                    qpdHnExpAttr.SetValue<float>(value);
                }
            }
            if (IsCooling)
            {
                ProductAttribute qpdCnExpAttr;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QPDCNEXPONENT)), out qpdCnExpAttr);
                if (!qpdCnExpAttr.IsValueSet)
                {
                    float value = 2.0f;
                    qpdCnExpAttr.SetValue<float>(value);
                }
            }
        }

        /// <summary>
        /// UpdateQvDpLwPointsDpAdj is called by the method UpdateQvDpLwPointsAdj.
        /// </summary>
        /// <param name="qvdplwPointsList"></param>
        /// <param name="withUpdateBeforeSave"></param>
        public void UpdateQvDpLwPointsDpAdj(List<QvDpLwPointsGeneral> qvdplwPointsList, bool withUpdateBeforeSave)
        {
            // Only adjustable codes other than 130 get new Dp values. For other codes, and when
            // getAsFlowProduct fails, each point keeps its Dp.
            if (!IsConstantQvDamper && IsAdjustable)
            {
                SearchItemRetriever searchItemRetriever = new SearchItemRetriever();
                CProductSearch productSearch = null;
                CProductSearchItem productSearchItem = null;
                bool spigotsValidationRequested = false;
                searchItemRetriever.GetSearchItem(this, ref productSearch, ref productSearchItem,
                                                    spigotsValidationRequested, withUpdateBeforeSave);

                CFlowProductCalculator flowProductCalculator = new CFlowProductCalculator();
                if (productSearch.getAsFlowProduct(ref productSearchItem, ref flowProductCalculator))
                {
                    foreach (QvDpLwPointsGeneral qvdpLwPoints in qvdplwPointsList)
                    {
                        float dpTotAtAdjPos = 0f;
                        float dpAtAdjPos = 0f;
                        // getDpTotAtAdjPos is the inverse of the getAdjPos call in
                        // QvDpLwPointsArrayToList: given Qv and fan speed it returns total
                        // pressure, which is converted to static pressure unless the code is a
                        // total-pressure-drop code.
                        flowProductCalculator.getDpTotAtAdjPos((processId)10, qvdpLwPoints.QvAsFloat,
                            qvdpLwPoints.FanSpeedAsFloat, ref dpTotAtAdjPos);
                        if (IsTotalPressureDrop)
                        {
                            dpAtAdjPos = dpTotAtAdjPos;
                        }
                        else
                        {
                            float dpStAtAdjPos = 0f;
                            flowProductCalculator.dpTotToDpSt((processId)10, qvdpLwPoints.QvAsFloat, dpTotAtAdjPos, ref dpStAtAdjPos);
                            dpAtAdjPos = dpStAtAdjPos;
                        }
                        // Rounding to 8 decimals gives the same Dp when the same point is
                        // recomputed.
                        qvdpLwPoints.DpAsFloat = (float)Math.Round(dpAtAdjPos, 8);
                    }
                }
            }
            if (ADpCurvesList != null && ADpCurvesList.Count > 0)
            {
                if (IsPressureCurvesAscending(ADpCurvesList.OrderBy(c => c.a).ToList()))
                {
                    qvdplwPointsList = qvdplwPointsList.OrderBy(x => x.FanSpeedAsFloat).ThenBy(x => x.QvAsFloat).ToList();
                }
                else
                {
                    qvdplwPointsList = qvdplwPointsList.OrderByDescending(x => x.FanSpeedAsFloat).ThenBy(x => x.QvAsFloat).ToList();
                }
            }
        }

        /// <summary>
        /// UpdateQvDpLwPointsNonAdj is called when updating the attribute NV_NOISE_LEVEL_QV_DP_LW_POINTS
        /// </summary>
        /// <param name="qvdpLwPointsAttribute"></param>
        /// <param name="soundPointsAttribute"></param>
        /// <returns></returns>
        public List<QvDpLwPointsGeneral> UpdateQvDpLwPointsNonAdj(ProductAttribute qvdpLwPointsAttribute,
            ProductAttribute soundPointsAttribute)
        {
            List<QvDpLwPointsGeneral> qvdpLwPointsArrayToList = new List<QvDpLwPointsGeneral>();
            bool useOfSoundPoints = (soundPointsAttribute != null) && (soundPointsAttribute.GetValue<object[]>() != null)
                && soundPointsAttribute.GetValue<object[]>().Length > 0;
            if (qvdpLwPointsAttribute != null && qvdpLwPointsAttribute.GetValue<object[]>() != null)
            {
                int i = 0;
                foreach (CQvDpLwPoints cQvDpLwPoints in qvdpLwPointsAttribute.GetValue<object[]>())
                {
                    short refLw = 0;
                    if (useOfSoundPoints
                        && (i < soundPointsAttribute.GetValue<object[]>().Length))
                    {
                        CMcrSoundPointsSupply cMcrSoundPoints = (CMcrSoundPointsSupply)soundPointsAttribute.GetValue<object[]>()[i];
                        refLw = cMcrSoundPoints.RefLw;
                    }
                    // The fan speed is copied by index from QvDpLwPointsList, as in
                    // UpdateQvDpLwPointsAdj, so the same length requirement applies.
                    QvDpLwPointsGeneral qvDpLwPoints = new QvDpLwPointsGeneral(QvDpLwPointsList[i].FanSpeedAsFloat, refLw, cQvDpLwPoints.Qv, cQvDpLwPoints.Dp,
                        cQvDpLwPoints.Lw63, cQvDpLwPoints.Lw125, cQvDpLwPoints.Lw250, cQvDpLwPoints.Lw500,
                        cQvDpLwPoints.Lw1000, cQvDpLwPoints.Lw2000, cQvDpLwPoints.Lw4000, cQvDpLwPoints.Lw8000);

                    qvdpLwPointsArrayToList.Add(qvDpLwPoints);
                    i++;
                }
            }
            // Code 130 keeps the Dp values exactly as read from the attribute.
            if (!IsConstantQvDamper)
            {
                UpdateQvDpLwPointsDpNonAdj(qvdpLwPointsArrayToList);
            }
            return qvdpLwPointsArrayToList;
        }

        /// <summary>
        /// UpdateQvDpLwPointsDpNonAdj is called by the method UpdateQvDpLwPointsNonAdj.
        /// </summary>
        /// <param name="qvdplwPointsList"></param>
        public void UpdateQvDpLwPointsDpNonAdj(List<QvDpLwPointsGeneral> qvdplwPointsList)
        {
            // One K value serves every point. When CalculateKValue returns the -999 marker, every
            // Dp is set to 0.
            double kValue = CalculateKValue(0, 0, false);
            foreach (QvDpLwPointsGeneral qvdpLwPoints in qvdplwPointsList)
            {
                float dp = 0;
                if (kValue != -999.0)
                {
                    double qv = qvdpLwPoints.QvAsFloat;
                    double exponent = DefineExponent();
                    // Dp is rebuilt as K × (Qv×3.6)^exponent × 100000, the inverse of
                    // CalculateKValue. Example: K ≈ 7.716e-9, Qv 100 and exponent 2 give 7.716e-9
                    // × 129600 × 100000 ≈ 100.
                    dp = (float)(1.0 * kValue * Math.Pow((qv * 3.600000f), exponent) * 100000);
                }
                qvdpLwPoints.DpAsFloat = (float)Math.Round(dp, 8);
            }
        }

        /// <summary>
        /// KoctSupplyArrayToList is called to coil the given attribute into a list 
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="devicePart"></param>
        /// <returns></returns>
        public List<KoctGeneral> KoctSupplyArrayToList(ProductAttribute attribute, FanVariant.DevicePart devicePart)
        {
            // The attribute must not be null, because its value is read unchecked. Each element
            // must be a CMcrKoctSupply, and the list mirrors the array's order with no filtering.
            List<KoctGeneral> koctSupplyList = new List<KoctGeneral>();
            if (attribute.GetValue<object[]>() != null)
            {
                foreach (CMcrKoctSupply koctSupply in attribute.GetValue<object[]>())
                {
                    KoctGeneral koctGeneral = new KoctGeneral(koctSupply.a, koctSupply.Lw63, koctSupply.Lw125, koctSupply.Lw250,
                        koctSupply.Lw500, koctSupply.Lw1000, koctSupply.Lw2000, koctSupply.Lw4000, koctSupply.Lw8000);
                    koctSupplyList.Add(koctGeneral);
                }
            }
            return koctSupplyList;
        }

        public override void UpdateDNForDeviceDimData()
        {
            ProductAttribute airDimDataAttribute;
            AirDeviceDimData airDimData = null;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.AIR_DEVICE_DIM_DATA)), out airDimDataAttribute);
            // Dimension data is only touched when AIR_DEVICE_DIM_DATA holds a value and the parent
            // is a GeneralVentilationProduct. The base update runs in every case.
            if (airDimDataAttribute != null)
            {
                airDimData = (AirDeviceDimData)airDimDataAttribute.GetValue<object>();
            }
            if (airDimData != null)
            {
                GeneralVentilationProduct parentProduct = Parent as GeneralVentilationProduct;
                if (parentProduct != null)
                {
                    if (parentProduct.IsActive)
                    {
                        // Duct ports are connection point ids 200–299, and ids 210–219 among them
                        // are counted as extra. Example: ports 201, 212 and 305 give
                        // NofDuctConnections 2 and ExtraDuctConnectionCount 1.
                        List<CConnectionPortSizes> pipesList = GetConnectionPortSizeList(false).FindAll(cps =>
                            cps.connectionpointID > 199 && cps.connectionpointID < 300 );
                        parentProduct.NofDuctConnections = pipesList.Count;
                        parentProduct.ExtraDuctConnectionCount = pipesList.Count(p => p.connectionpointID >= 210 && p.connectionpointID <= 219);

                        if (pipesList.Count > 0)
                        {
                            // The dimensions come from the first duct port in list order. Shape 0
                            // stores only b, with d2 set to 0; any other shape stores b and h.
                            // Both values are cast to short.
                            if (pipesList[0].shape == 0)
                            {
                                airDimData.d1 = (short)pipesList[0].b;
                                airDimData.d2 = 0;
                            }
                            else
                            {
                                airDimData.d1 = (short)pipesList[0].b;
                                airDimData.d2 = (short)pipesList[0].h;
                            }
                            airDimDataAttribute.SetValue<object>(airDimData);
                        }
                    }
                    else
                    {
                        // Inactive products lose their air dimension data entirely.
                        airDimDataAttribute.Clear();
                    }
                }
            }
            base.UpdateDNForDeviceDimData();
        }

        /// <summary>
        /// ADpCurvesListToArray is called to coil the list of ADpCurves attributes into an array
        /// </summary>
        public void ADpCurvesListToArray()
        {
            List<ADpCurves> aDpCurves = new List<ADpCurves>();
            List<ADpCurves> inactiveCurvs = new List<ADpCurves>();
            List<ADpCurves> sortedCurvs = new List<ADpCurves>();
            ProductAttribute aDpCurvesProAt;
            if (ADpCurvesList != null)
            {
                foreach (ADpCurves ADpCurves in ADpCurvesList)
                {
                    // A curve with any field at -999 is held apart as inactive, so the sort sees
                    // only complete curves.
                    if (ADpCurves.a == -999 || ADpCurves.Dp == -999 || ADpCurves.Qv == -999)
                    {
                        inactiveCurvs.Add(ADpCurves);
                    }
                    else
                    {
                        aDpCurves.Add(ADpCurves);
                    }
                }
                // The complete curves are sorted by a, ascending or descending according to
                // IsPressureCurvesAscending. This matches the fan-speed order of the sound points.
                List<ADpCurves> orderedCurvs = aDpCurves.OrderBy(c => c.a).ToList();
                if (IsPressureCurvesAscending(orderedCurvs))
                {
                    sortedCurvs.AddRange(aDpCurves.OrderBy(x => x.a));
                }
                else
                {
                    sortedCurvs.AddRange(aDpCurves.OrderByDescending(x => x.a));
                }
                // ADpCurvesList is refilled in place, with the sorted complete curves first and
                // the inactive ones after them. This keeps placeholder rows in the editor, while
                // the attribute receives only the complete curves. If ADpCurvesList is null, the
                // attribute gets an empty array.
                ADpCurvesList.Clear();
                ADpCurvesList.AddRange(sortedCurvs);
                ADpCurvesList.AddRange(inactiveCurvs);
            }
            if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.ADPCURVES)), out aDpCurvesProAt))
            {
                aDpCurvesProAt.SetValue<object[]>(sortedCurvs.ToArray());
            }
        }

        /// <summary>
        /// QvDpPointsListToArray is called to coil the list of QvDpPointsExtension attributes into set or not the DpCurves attribute or set QvDpPoints attributes.
        /// </summary>
        public void QvDpPointsListToArray()
        {
            List<QvDpPoints> qvDpPoints = new List<QvDpPoints>();
            if (QvDpPointsList != null)
            {
                // The list is sorted by Qv only when no point has -999 in either field, so a list
                // containing placeholders keeps its order.
                bool validPoints = true;
                foreach (QvDpPointsExtension qvDpPoint in QvDpPointsList)
                {
                    if (qvDpPoint.Qv == -999 || qvDpPoint.Dp == -999)
                    {
                        validPoints = false;
                    }
                }
                if (validPoints)
                {
                    List<QvDpPointsExtension> orderedQvDpPointsList = new List<QvDpPointsExtension>();
                    orderedQvDpPointsList.AddRange(QvDpPointsList.OrderBy(x => x.Qv));
                    QvDpPointsList.Clear();
                    QvDpPointsList.AddRange(orderedQvDpPointsList);
                }
            }
            if (QvDpPointsList != null)
            {
                foreach (QvDpPointsExtension qvDpPoint in QvDpPointsList)
                {
                    QvDpPoints qvDpPointsGeneral = new QvDpPoints();
                    // Points with both fields at -999 are dropped, but a point with only one of
                    // them at -999 is stored.
                    if (qvDpPoint != null)
                    {
                        qvDpPointsGeneral.Dp = qvDpPoint.Dp;
                        qvDpPointsGeneral.Qv = qvDpPoint.Qv;
                    }
                    if ((qvDpPointsGeneral.Dp != -999) || (qvDpPointsGeneral.Qv != -999))
                    {
                        qvDpPoints.Add(qvDpPointsGeneral);
                    }
                }
            }
            // The number of points chooses the storage. Zero or one point goes to DPCURVES, and
            // zero points store null there. Two or more go to QV_DP_POINTS. The other attribute is
            // always set to null, so exactly one source holds data.
            if (qvDpPoints.Count == 1 || qvDpPoints.Count == 0)
            {
                // Set DpCurves
                ProductAttribute dpCurveProAt;
                if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.DPCURVES)), out dpCurveProAt))
                {
                    DpCurve dpCurve = (DpCurve)dpCurveProAt.GetValue<object>();
                    if (dpCurve == null)
                    {
                        dpCurve = new DpCurve();
                    }
                    if (qvDpPoints.Count == 1)
                    {
                        dpCurve.Dp = qvDpPoints[0].Dp;
                        dpCurve.Qv = qvDpPoints[0].Qv;
                    }
                    else
                    {
                        dpCurve = null;
                    }
                    dpCurveProAt.SetValue<object>(dpCurve);
                }
                ProductAttribute qvDpPointsProAt;
                if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QV_DP_POINTS)), out qvDpPointsProAt))
                {
                    qvDpPointsProAt.SetValue<object[]>(null);
                }
                // Assigning IsSeveralPressurePoints here moves 12 to 10 and 112 to 110, which
                // keeps the Fnc code in step with the chosen storage. QvDpPointsArrayToList relies
                // on that pairing on the next read.
                IsSeveralPressurePoints = false;
            }
            else
            {
                // Set QvDpPointsArray
                ProductAttribute qvDpPointsProAt;
                if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QV_DP_POINTS)), out qvDpPointsProAt))
                {
                    qvDpPointsProAt.SetValue<object[]>(qvDpPoints.ToArray());
                }
                ProductAttribute dpCurveProAt;
                if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.DPCURVES)), out dpCurveProAt))
                {
                    dpCurveProAt.SetValue<object>(null);
                }
                // Moves 10 to 12 and 110 to 112. Other codes are unchanged by this setter.
                IsSeveralPressurePoints = true;
            }
        }

        /// <summary>
        /// QvDpLwPointsListToArray is called to coil the list of QvDpLwPointsGeneral attributes into two attributes (into sound points too).
        /// </summary> 
        public void QvDpLwPointsListToArray()
        {
            List<CQvDpLwPoints> qvdpLwPoints = new List<CQvDpLwPoints>();
            List<CMcrSoundPointsSupply> mcrSoundPoints = new List<CMcrSoundPointsSupply>();
            // Sound points are written only if at least one point has RefLw greater than 0.
            // Otherwise the MCR_SOUNDPOINTS_SE attribute is set to an empty array.
            bool useOfSoundPoints = IsSoundPointsInUse(QvDpLwPointsList);
            ProductAttribute qvdpLwPointsProAt;
            ProductAttribute soundPointsProAt;
            if (QvDpLwPointsList != null)
            {
                List<QvDpLwPointsGeneral> validPoints = new List<QvDpLwPointsGeneral>();
                foreach (QvDpLwPointsGeneral point in QvDpLwPointsList)
                {
                    // A point is stored only when fan speed, Dp and Qv are all different from
                    // -999.
                    if (point.FanSpeedAsFloat != -999 && point.DpAsFloat != -999 && point.QvAsFloat != -999)
                    {
                        validPoints.Add(point);
                    }
                }
                // Both the full list and the filtered list get the same order (fan speed in the
                // curve direction, then Qv, then Dp), so the editor shows what was saved.
                if (IsPressureCurvesAscending(ADpCurvesList.OrderBy(c => c.a).ToList()))
                {
                    QvDpLwPointsList = QvDpLwPointsList.OrderBy(x => x.FanSpeedAsFloat).ThenBy(x => x.QvAsFloat).ThenBy(x => x.DpAsFloat).ToList();
                    validPoints = validPoints.OrderBy(x => x.FanSpeedAsFloat).ThenBy(x => x.QvAsFloat).ThenBy(x => x.DpAsFloat).ToList();
                }
                else
                {
                    QvDpLwPointsList = QvDpLwPointsList.OrderByDescending(x => x.FanSpeedAsFloat).ThenBy(x => x.QvAsFloat).ThenBy(x => x.DpAsFloat).ToList();
                    validPoints = validPoints.OrderByDescending(x => x.FanSpeedAsFloat).ThenBy(x => x.QvAsFloat).ThenBy(x => x.DpAsFloat).ToList();
                }
                foreach (QvDpLwPointsGeneral qvDpLwPoint in validPoints)
                {
                    CQvDpLwPoints qvDpLwPointsGeneral = SetSoundStructure(qvDpLwPoint);
                    qvdpLwPoints.Add(qvDpLwPointsGeneral);
                    if (useOfSoundPoints)
                    {
                        // One sound point is written per stored lw point, in the same order, so
                        // the positional pairing in QvDpLwPointsArrayToList lines up on the next
                        // read. RefLw is cast to Byte.
                        CMcrSoundPointsSupply mcrSoundPointsSupply = new CMcrSoundPointsSupply()
                        {
                            a = qvDpLwPoint.FanSpeedAsFloat,
                            RefLw = (Byte)qvDpLwPoint.RefLwAsLong
                        };
                        mcrSoundPoints.Add(mcrSoundPointsSupply);
                    }
                }

            }
            // Both attributes are overwritten even when the lists are empty, so removing every
            // point clears the stored data.
            if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QVDPLWPOINTS)), out qvdpLwPointsProAt))
            {
                qvdpLwPointsProAt.SetValue<object[]>(qvdpLwPoints.ToArray());
            }
            if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.MCR_SOUNDPOINTS_SE)), out soundPointsProAt))
            {
                soundPointsProAt.SetValue<object[]>(mcrSoundPoints.ToArray());
            }
        }

        /// <summary>
        /// KoctSupplyListToArray is called to coil the list of CMcrKoctSupply attributes into an attribute 
        /// </summary>
        public void KoctSupplyListToArray()
        {
            List<CMcrKoctSupply> cMcrKoctSupplyList = new List<CMcrKoctSupply>();
            if (KoctSupplyList != null)
            {
                foreach (KoctGeneral koctGeneral in KoctSupplyList)
                {
                    // An entry is kept when at least one band differs from -999, and each band is
                    // cast to Int16.
                    if (koctGeneral.Lw63AsLong != -999 || koctGeneral.Lw125AsLong != -999 || koctGeneral.Lw250AsLong != -999 ||
                        koctGeneral.Lw500AsLong != -999 || koctGeneral.Lw1000AsLong != -999 || koctGeneral.Lw2000AsLong != -999 ||
                        koctGeneral.Lw4000AsLong != -999 || koctGeneral.Lw8000AsLong != -999)
                    {
                        CMcrKoctSupply cMcrKoctSupply = new CMcrKoctSupply()
                        {
                            a = koctGeneral.AAsFloat,
                            Lw63 = (Int16)koctGeneral.Lw63AsLong,
                            Lw125 = (Int16)koctGeneral.Lw125AsLong,
                            Lw250 = (Int16)koctGeneral.Lw250AsLong,
                            Lw500 = (Int16)koctGeneral.Lw500AsLong,
                            Lw1000 = (Int16)koctGeneral.Lw1000AsLong,
                            Lw2000 = (Int16)koctGeneral.Lw2000AsLong,
                            Lw4000 = (Int16)koctGeneral.Lw4000AsLong,
                            Lw8000 = (Int16)koctGeneral.Lw8000AsLong
                        };
                        cMcrKoctSupplyList.Add(cMcrKoctSupply);
                    }
                }
            }
            ProductAttribute koctSupplyProAt;
            if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.HLS_KOCTSUPPLY_PARAMETERS_SE)), out koctSupplyProAt))
            {
                koctSupplyProAt.SetValue<object[]>(cMcrKoctSupplyList.ToArray());
            }
        }

        /// <summary>
        /// AdLwListToArray is called to coil the list of QvDpLwPointsGeneral attributes into an attribute (into sound attenuations attribute)
        /// </summary>
        public void AdLwListToArray()
        {
            // When AdLwList is null, the ADLW attribute is left untouched instead of being
            // cleared.
            if (AdLwList != null)
            {
                List<CadLw> adlwList = new List<CadLw>();
                foreach (QvDpLwPointsGeneral qvdpLwPoints in AdLwList)
                {
                    // Same filter as KoctSupplyListToArray: an entry is dropped only when all
                    // eight bands are -999.
                    if (qvdpLwPoints.Lw63AsLong != -999 || qvdpLwPoints.Lw125AsLong != -999 || qvdpLwPoints.Lw250AsLong != -999 ||
                        qvdpLwPoints.Lw500AsLong != -999 || qvdpLwPoints.Lw1000AsLong != -999 || qvdpLwPoints.Lw2000AsLong != -999 ||
                        qvdpLwPoints.Lw4000AsLong != -999 || qvdpLwPoints.Lw8000AsLong != -999)
                    {
                        CadLw adlw = SetAdLwSoundAttenuationStructure(qvdpLwPoints);
                        adlwList.Add(adlw);
                    }
                }
                ProductAttribute adlwProAt;
                if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.ADLW)), out adlwProAt))
                {
                    adlwProAt.SetValue<object[]>(adlwList.ToArray());
                }
            }
        }

        /// <summary>
        /// DLwListToArray is called to coil the list of QvDpLwPointsGeneral attributes into an attribute (into sound attenuations attribute)
        /// </summary>
        public void DLwListToArray()
        {
            // Only the first entry is stored, and only Lw63 is checked for the -999 marker. An
            // empty list or a marked first entry sets DLW to null.
            if (DLwList != null && DLwList.Count > 0 && DLwList[0].Lw63AsLong != -999)
            {
                CdLw cdlw = SetDLwSoundAttenuationStructure(DLwList[0]);
                ProductAttribute dlwProAt;
                if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.DLW)), out dlwProAt))
                {
                    dlwProAt.SetValue<object>(cdlw);
                }
            }
            else
            {
                ProductAttribute dlwProAt;
                if (TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.DLW)), out dlwProAt))
                {
                    dlwProAt.SetValue<object>(null);
                }
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Expects curves sorted by a. It compares the K factors Dp/Qv^n of the first two entries
        /// and returns true when K falls from the first to the second. Example with n = 2: a=10, Dp
        /// 200, Qv 100 gives K 0.02; a=20, Dp 100, Qv 100 gives K 0.01; 200 &gt; 100, so the result
        /// is true. Fewer than two usable entries return false.
        /// </summary>
        public bool IsPressureCurvesAscending(List<ADpCurves> orderedADpCurves)
        {
            float qPowerExponent = 2.0f;
            ProductAttribute qpdAirExpAttr;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QPDAIREXPONENT)), out qpdAirExpAttr);
            if (qpdAirExpAttr != null)
            {
                float exponent = qpdAirExpAttr.GetValue<float>();
                // Zero, a negative value or a missing attribute all fall back to 2, the same rule
                // DefineExponent applies.
                if (exponent > 0)
                {
                    qPowerExponent = exponent;
                }
            }
            bool ret = false;
            int count = 0;
            double previousKfactor = 0.0;
            foreach (ADpCurves aDpCurves in orderedADpCurves)
            {
                // An entry is skipped only when all three fields are -999.
                if (aDpCurves.a != -999 || aDpCurves.Dp != -999 || aDpCurves.Qv != -999)
                {
                    if (count == 0)
                    {
                        previousKfactor = aDpCurves.Dp / (Math.Pow(aDpCurves.Qv, qPowerExponent));
                        count++;
                    }
                    else if (count == 1)
                    {
                        double currentKfactor = aDpCurves.Dp / (Math.Pow(aDpCurves.Qv, qPowerExponent));
                        // ppq_c is the first curve's K applied at the second curve's Qv, and cpq_c
                        // equals the second curve's Dp. The comparison is therefore the same as
                        // comparing the two K factors.
                        double ppq_c = previousKfactor * Math.Pow(aDpCurves.Qv, qPowerExponent);
                        double cpq_c = currentKfactor * Math.Pow(aDpCurves.Qv, qPowerExponent);
                        if (ppq_c > cpq_c)
                        {
                            ret = true;
                        }
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// CalculateKValue is called in UpdateQvDpLwPointsDpNonAdj to calculate K value
        /// </summary>
        /// <returns>K</returns>
        public double CalculateKValue(float qvalue, float adjustment, bool updateBeforeSave)
        {
            // Returns -999 when no K can be found: for an adjustable code whose flow product
            // cannot be built, or for a non-adjustable variant with no QvDpPointsList entries.
            double kValue = -999;
            double exponent = DefineExponent();
            if (IsAdjustable)
            {
                CFlowProductCalculator flowProductCalculator = new CFlowProductCalculator();
                CProductSearch productSearch = null;
                CProductSearchItem productSearchItem = null;
                SearchItemRetriever searchItemRetriever = new SearchItemRetriever();
                bool spigotsValidationRequested = false;
                searchItemRetriever.GetSearchItem(this, ref productSearch, ref productSearchItem,
                                                    spigotsValidationRequested, updateBeforeSave);
                if (productSearch.getAsFlowProduct(ref productSearchItem, ref flowProductCalculator))
                {
                    float dpTotAtAdjPos = 0f;
                    float dpAtAdjPos = 0f;
                    flowProductCalculator.getDpTotAtAdjPos((processId)10, qvalue, adjustment, ref dpTotAtAdjPos);
                    if (IsTotalPressureDrop)
                    {
                        dpAtAdjPos = dpTotAtAdjPos;
                    }
                    else
                    {
                        float dpStAtAdjPos = 0f;
                        flowProductCalculator.dpTotToDpSt((processId)10, qvalue, dpTotAtAdjPos, ref dpStAtAdjPos);
                        dpAtAdjPos = dpStAtAdjPos;
                    }
                    // K is the pressure at the given Qv and adjustment, divided by 100000 and by
                    // (Qv×3.6)^exponent. The pressure is total or static according to the code, as
                    // in UpdateQvDpLwPointsDpAdj.
                    kValue = dpAtAdjPos / 100000.0f / Math.Pow((qvalue * 3.6f), exponent);
                }
            }
            else if (QvDpPointsList != null && QvDpPointsList.Count > 0)
            {
                // Non-adjustable variants use only the first point. Example: Dp 100 and Qv 100
                // with exponent 2 give 0.001/129600 ≈ 7.716e-9.
                double dp = QvDpPointsList[0].Dp / 100000.0f; // in bar from Pa
                double qv = QvDpPointsList[0].Qv * 3.6f; // in m3/h instead of m3/s
                kValue = dp / Math.Pow(qv, exponent);
            }
            return kValue;
        }

        /// <summary>
        /// Returns the air exponent when it is set above zero, and 2 otherwise.
        /// IsPressureCurvesAscending and the K calculations rely on it, so changing the attribute
        /// changes both the sort direction and the derived pressures.
        /// </summary>
        public double DefineExponent()
        {
            double qPowerExponent = 2.0f;
            ProductAttribute qpdAirExpAttr;
            TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.QPDAIREXPONENT)), out qpdAirExpAttr);
            if (qpdAirExpAttr != null)
            {
                float exponent = qpdAirExpAttr.GetValue<float>();
                if (exponent > 0)
                {
                    qPowerExponent = exponent;
                }
            }
            return qPowerExponent;
        }

        /// <summary>
        /// Returns true when neither the heating pair 331/361 nor the cooling pair 341/371 is
        /// complete. When no ports can be read, both flags stay false, so the result is true, and a
        /// fatal error is added only when the parent product allows editing.
        /// </summary>
        public bool PipingPortsMissing()
        {
            bool hasPorts331And361 = false;
            bool hasPorts341And371 = false;
            CQmdConnectionPort[] connectionPortArray = GetConnectionPortsWithCurrentDimensions();
            if (connectionPortArray != null)
            {
                hasPorts331And361 = connectionPortArray.FirstOrDefault<CQmdConnectionPort>(cport => cport.connectionId() == 331) != null
                    && connectionPortArray.FirstOrDefault<CQmdConnectionPort>(cport => cport.connectionId() == 361) != null;
                hasPorts341And371 = connectionPortArray.FirstOrDefault<CQmdConnectionPort>(cport => cport.connectionId() == 341) != null
                    && connectionPortArray.FirstOrDefault<CQmdConnectionPort>(cport => cport.connectionId() == 371) != null;
            }
            else
            {
                if (Parent != null && Parent is Product && ((Product)Parent).IsEditEnabled)
                {
                    ErrorHandler errorHandler = new ErrorHandler();
                    errorHandler.AddFatalError(new PException("Connection ports not found"));
                }
            }
            return !hasPorts331And361 && !hasPorts341And371;
        }

        /// <summary>
        /// When no ports can be read, IsHeating and IsCooling keep their previous values and only a
        /// warning is added. It uses the same port pairs as PipingPortsMissing.
        /// </summary>
        public void DefinePipingProperties()
        {
            CQmdConnectionPort[] connectionPortArray = GetConnectionPortsWithCurrentDimensions();
            if (connectionPortArray != null)
            {
                IsHeating = connectionPortArray.FirstOrDefault<CQmdConnectionPort>(cport => cport.connectionId() == 331) != null &&
                         connectionPortArray.FirstOrDefault<CQmdConnectionPort>(cport => cport.connectionId() == 361) != null;
                IsCooling = connectionPortArray.FirstOrDefault<CQmdConnectionPort>(cport => cport.connectionId() == 341) != null &&
                         connectionPortArray.FirstOrDefault<CQmdConnectionPort>(cport => cport.connectionId() == 371) != null;
            }
            else
            {
                // This if is created because of the Initialization Project and too many response messages.
                if (Parent != null && Parent is Product && ((Product)Parent).IsEditEnabled)
                {
                    ErrorHandler errorHandler = new ErrorHandler();
                    errorHandler.AddWarning("Connection ports not found");
                }
            }
        }

        /// <summary>
        /// DefinePipingProperties must run before ClearUnusedPipingAttributes, since the clearing
        /// reads the flags it sets.
        /// </summary>
        public void UpdatePipingProperties()
        {
            DefinePipingProperties();
            ClearUnusedPipingAttributes();
        }

        /// <summary>
        /// A false flag clears both the dimension data and the pressure curve of that circuit. A
        /// flag left at its old value leaves the attributes in place.
        /// </summary>
        public void ClearUnusedPipingAttributes()
        {
            if (!IsHeating)
            {
                ProductAttribute hnDimProAt;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.HND_DEVICE_DIM_DATA)), out hnDimProAt);
                hnDimProAt?.Clear();

                // is not needed - Belvilix does not handle hn curve
                ProductAttribute hnCurveProAt;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.HD_DP_CURVE)), out hnCurveProAt);
                hnCurveProAt?.Clear();
            }

            if (!IsCooling)
            {
                ProductAttribute cnDimProAt;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.CND_DEVICE_DIM_DATA)), out cnDimProAt);
                cnDimProAt?.Clear();

                // is not needed - Belvilix does not handle cn curve
                ProductAttribute cnCurveProAt;
                TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.CD_DP_CURVE)), out cnCurveProAt);
                cnCurveProAt?.Clear();
            }
        }

        #endregion

        #region Returns for array handling methods

        /// <summary>
        /// Each band is clamped so that zero, negative values and the -999 marker become 0. Values
        /// above 0 are cast to Byte, which suits values up to 255. Dp and Qv are copied unchanged.
        /// </summary>
        private CQvDpLwPoints SetSoundStructure(QvDpLwPointsGeneral qvdplwPointsGeneral)
        {
            CQvDpLwPoints qvdplwPoint = new CQvDpLwPoints()
            {
                Dp = qvdplwPointsGeneral.DpAsFloat,
                Qv = qvdplwPointsGeneral.QvAsFloat
            };
            if (qvdplwPointsGeneral.Lw63AsLong <= 0)
            {
                qvdplwPoint.Lw63 = 0;
            }
            else
            {
                qvdplwPoint.Lw63 = (Byte)qvdplwPointsGeneral.Lw63AsLong;
            }

            if (qvdplwPointsGeneral.Lw125AsLong <= 0)
            {
                qvdplwPoint.Lw125 = 0;
            }
            else
            {
                qvdplwPoint.Lw125 = (Byte)qvdplwPointsGeneral.Lw125AsLong;
            }

            if (qvdplwPointsGeneral.Lw250AsLong <= 0)
            {
                qvdplwPoint.Lw250 = 0;
            }
            else
            {
                qvdplwPoint.Lw250 = (Byte)qvdplwPointsGeneral.Lw250AsLong;
            }

            if (qvdplwPointsGeneral.Lw500AsLong <= 0)
            {
                qvdplwPoint.Lw500 = 0;
            }
            else
            {
                qvdplwPoint.Lw500 = (Byte)qvdplwPointsGeneral.Lw500AsLong;
            }

            if (qvdplwPointsGeneral.Lw1000AsLong <= 0)
            {
                qvdplwPoint.Lw1000 = 0;
            }
            else
            {
                qvdplwPoint.Lw1000 = (Byte)qvdplwPointsGeneral.Lw1000AsLong;
            }

            if (qvdplwPointsGeneral.Lw2000AsLong <= 0)
            {
                qvdplwPoint.Lw2000 = 0;
            }
            else
            {
                qvdplwPoint.Lw2000 = (Byte)qvdplwPointsGeneral.Lw2000AsLong;
            }

            if (qvdplwPointsGeneral.Lw4000AsLong <= 0)
            {
                qvdplwPoint.Lw4000 = 0;
            }
            else
            {
                qvdplwPoint.Lw4000 = (Byte)qvdplwPointsGeneral.Lw4000AsLong;
            }

            if (qvdplwPointsGeneral.Lw8000AsLong <= 0)
            {
                qvdplwPoint.Lw8000 = 0;
            }
            else
            {
                qvdplwPoint.Lw8000 = (Byte)qvdplwPointsGeneral.Lw8000AsLong;
            }
            return qvdplwPoint;
        }

        /// <summary>
        /// Same band clamping as SetSoundStructure, plus the point's fan speed stored as a.
        /// </summary>
        private CadLw SetAdLwSoundAttenuationStructure(QvDpLwPointsGeneral qvdplwPointsGeneral)
        {
            CadLw adlw = new CadLw()
            {
                a = qvdplwPointsGeneral.FanSpeedAsFloat
            };

            if (qvdplwPointsGeneral.Lw63AsLong <= 0)
            {
                adlw.dLw63 = 0;
            }
            else
            {
                adlw.dLw63 = (Byte)qvdplwPointsGeneral.Lw63AsLong;
            }

            if (qvdplwPointsGeneral.Lw125AsLong <= 0)
            {
                adlw.dLw125 = 0;
            }
            else
            {
                adlw.dLw125 = (Byte)qvdplwPointsGeneral.Lw125AsLong;
            }

            if (qvdplwPointsGeneral.Lw250AsLong <= 0)
            {
                adlw.dLw250 = 0;
            }
            else
            {
                adlw.dLw250 = (Byte)qvdplwPointsGeneral.Lw250AsLong;
            }

            if (qvdplwPointsGeneral.Lw500AsLong <= 0)
            {
                adlw.dLw500 = 0;
            }
            else
            {
                adlw.dLw500 = (Byte)qvdplwPointsGeneral.Lw500AsLong;
            }

            if (qvdplwPointsGeneral.Lw1000AsLong <= 0)
            {
                adlw.dLw1000 = 0;
            }
            else
            {
                adlw.dLw1000 = (Byte)qvdplwPointsGeneral.Lw1000AsLong;
            }

            if (qvdplwPointsGeneral.Lw2000AsLong <= 0)
            {
                adlw.dLw2000 = 0;
            }
            else
            {
                adlw.dLw2000 = (Byte)qvdplwPointsGeneral.Lw2000AsLong;
            }

            if (qvdplwPointsGeneral.Lw4000AsLong <= 0)
            {
                adlw.dLw4000 = 0;
            }
            else
            {
                adlw.dLw4000 = (Byte)qvdplwPointsGeneral.Lw4000AsLong;
            }

            if (qvdplwPointsGeneral.Lw8000AsLong <= 0)
            {
                adlw.dLw8000 = 0;
            }
            else
            {
                adlw.dLw8000 = (Byte)qvdplwPointsGeneral.Lw8000AsLong;
            }
            return adlw;
        }

        /// <summary>
        /// Same band clamping as SetSoundStructure. No fan speed or flow is stored, since DLW is a
        /// single entry.
        /// </summary>
        private CdLw SetDLwSoundAttenuationStructure(QvDpLwPointsGeneral qvdplwPointsGeneral)
        {
            CdLw dlw = new CdLw();

            if (qvdplwPointsGeneral.Lw63AsLong <= 0)
            {
                dlw.dLw63 = 0;
            }
            else
            {
                dlw.dLw63 = (Byte)qvdplwPointsGeneral.Lw63AsLong;
            }

            if (qvdplwPointsGeneral.Lw125AsLong <= 0)
            {
                dlw.dLw125 = 0;
            }
            else
            {
                dlw.dLw125 = (Byte)qvdplwPointsGeneral.Lw125AsLong;
            }

            if (qvdplwPointsGeneral.Lw250AsLong <= 0)
            {
                dlw.dLw250 = 0;
            }
            else
            {
                dlw.dLw250 = (Byte)qvdplwPointsGeneral.Lw250AsLong;
            }

            if (qvdplwPointsGeneral.Lw500AsLong <= 0)
            {
                dlw.dLw500 = 0;
            }
            else
            {
                dlw.dLw500 = (Byte)qvdplwPointsGeneral.Lw500AsLong;
            }

            if (qvdplwPointsGeneral.Lw1000AsLong <= 0)
            {
                dlw.dLw1000 = 0;
            }
            else
            {
                dlw.dLw1000 = (Byte)qvdplwPointsGeneral.Lw1000AsLong;
            }

            if (qvdplwPointsGeneral.Lw2000AsLong <= 0)
            {
                dlw.dLw2000 = 0;
            }
            else
            {
                dlw.dLw2000 = (Byte)qvdplwPointsGeneral.Lw2000AsLong;
            }

            if (qvdplwPointsGeneral.Lw4000AsLong <= 0)
            {
                dlw.dLw4000 = 0;
            }
            else
            {
                dlw.dLw4000 = (Byte)qvdplwPointsGeneral.Lw4000AsLong;
            }

            if (qvdplwPointsGeneral.Lw8000AsLong <= 0)
            {
                dlw.dLw8000 = 0;
            }
            else
            {
                dlw.dLw8000 = (Byte)qvdplwPointsGeneral.Lw8000AsLong;
            }
            return dlw;
        }

        /// <summary>
        /// IsSoundPointsInUse is called to figure out whether the reference sound level values are used or not
        /// </summary>
        /// <param name="qvdpLwPointsGeneralList"></param>
        /// <returns></returns>
        private bool IsSoundPointsInUse(List<QvDpLwPointsGeneral> qvdpLwPointsGeneralList)
        {
            // Stops at the first RefLw above 0. An empty list returns false.
            bool val = false;
            foreach (QvDpLwPointsGeneral qvdpLwPointsGeneral in qvdpLwPointsGeneralList)
            {
                if (qvdpLwPointsGeneral.RefLwAsLong > 0)
                {
                    val = true;
                    break;
                }
            }
            return val;
        }

        /// <summary>
        /// Returns value of Fnc column in table AIR_DEVICE_DIM_DATA.
        /// </summary>
        /// <param name="variant"></param>
        /// <returns>0, 10, 11, 12, 20, 22, 110, 111, 112, 120, 122, 130</returns>
        private short GetFncFromAirDeviceDimData(Variant variant)
        {
            short fnc = 0;
            // The direct cast requires Parent to be null or a GeneralVentilationProduct. A null
            // parent returns 0.
            GeneralVentilationProduct prod = (GeneralVentilationProduct)this.Parent;
            if (prod != null)
            {
                // An inactive product of the GeneralVentilation class returns 0 without reading
                // the attribute, so every flag property reads false for it. Other classes are read
                // even when inactive.
                if (prod.IsActive || prod.ClassID != (UInt32)ClassIDEnum.GeneralVentilationProductClassID)
                {
                    ProductAttribute airDimProAt;
                    variant.TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.AIR_DEVICE_DIM_DATA)), out airDimProAt);
                    if (airDimProAt != null)
                    {
                        AirDeviceDimData airDimData = (AirDeviceDimData)airDimProAt.GetValue<object>();
                        // A missing value is created and stored with zero dimensions, so a plain
                        // getter call can change the attribute.
                        if (airDimData == null)
                        {
                            airDimData = new AirDeviceDimData();
                            airDimData.d1 = 0;
                            airDimData.d2 = 0;
                            airDimProAt.SetValue<object>(airDimData);
                        }
                        fnc = airDimData.Fnc;
                    }
                }
            }
            return fnc;
        }

        private void SetFncToAirDeviceDimData(short fnc)
        {
            GeneralVentilationProduct prod = (GeneralVentilationProduct)this.Parent;
            if (prod != null)
            {
                // The attribute is only written for active products, but CurrentFnc below is
                // updated whenever a parent exists. This is how VariantUpdateAfterRead carries the
                // code over to other variants of an inactive product.
                if (prod.IsActive)
                {
                    ProductAttribute airDimProAt;
                    TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.AIR_DEVICE_DIM_DATA)), out airDimProAt);
                    if (airDimProAt != null)
                    {
                        AirDeviceDimData airDimData = (AirDeviceDimData)airDimProAt.GetValue<object>();
                        if (airDimData == null)
                        {
                            airDimData = new AirDeviceDimData();
                            airDimData.d1 = 0;
                            airDimData.d2 = 0;
                            // A newly created value gets a qvmin/qvmax range of 0.5 to 10.0 unless
                            // the code is one of the IsUsingFlow codes.
                            if (fnc != 10 && fnc != 12 && fnc != 110 && fnc != 112 && fnc != 20 && fnc != 120)
                            {
                                airDimData.qvmin = 0.5f;
                                airDimData.qvmax = 10.0f;
                            }
                        }
                        airDimData.Fnc = fnc;
                        airDimProAt.SetValue<object>(airDimData);
                        // The attribute object is stored again under the key AirDeviceDimData,
                        // which the Attributes dictionary must use for this attribute.
                        Attributes["AirDeviceDimData"] = airDimProAt;
                    }
                }
                prod.CurrentFnc = fnc;
            }
        }

        #endregion

        #endregion

        #region Base class override properties and methods

        /// <summary>
        /// These static caches are shared by all instances of the type and are built lazily, once
        /// each, under their own lock.
        /// </summary>
        private static readonly object MandatoryAttributesLock = new object();
        private static List<short> mandatoryAttributesForTheType = null;
        private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
        private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;
        private static readonly object AIDToElemNamesLock = new object();
        private static Dictionary<short, string> aidToElemNamesForTheType = null;

        protected override List<short> MandatoryAttributes
        {
            get
            {
                // The base list is copied first and the variant-specific IDs are appended to it.
                // The cached list is returned to every caller, so it must not be modified.
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes);
                        mandatoryAttributesForTheType.AddRange(new short[] {
                // Variant specific
                (short)AttributeID.DEVICE_TYPE,
                (short)AttributeID.AIR_DEVICE_DIM_DATA,
                (short)AttributeID.DPCURVES,
                (short)AttributeID.ADPCURVES
            });
                        // Any ID that appears twice, whether in the base list or among the
                        // appended IDs, throws when the list is built.
                        if (mandatoryAttributesForTheType.Exists(item =>
                            mandatoryAttributesForTheType.FindIndex(pred => pred == item) !=
                            mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                        {
                            throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
                        }
                    }
                }
                return mandatoryAttributesForTheType;
            }
        }
        /// <summary>
        /// Built like MandatoryAttributes, with the heating, cooling and DLW attributes added.
        /// </summary>
        protected override List<short> MandatoryAttributesWithSpecialValidation
        {
            get
            {
                lock (MandatoryAttributesWithSpecialValidationLock)
                {
                    if (mandatoryAttributesWithSpecialValidationForTheType == null)
                    {
                        mandatoryAttributesWithSpecialValidationForTheType = new List<short>(base.MandatoryAttributesWithSpecialValidation);
                        mandatoryAttributesWithSpecialValidationForTheType.AddRange(new short[] {
                // Variant specific
                (short)AttributeID.DEVICE_TYPE,
                (short)AttributeID.AIR_DEVICE_DIM_DATA,
                (short)AttributeID.CND_DEVICE_DIM_DATA,
                (short)AttributeID.HND_DEVICE_DIM_DATA,
                (short)AttributeID.DPCURVES,
                (short)AttributeID.CD_DP_CURVE,
                (short)AttributeID.HD_DP_CURVE,
                (short)AttributeID.ADPCURVES,
                (short)AttributeID.DLW
            });
                        if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item =>
                            mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item) !=
                            mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(pred => pred == item)))
                        {
                            throw new Exception("There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
                        }
                    }
                }
                return mandatoryAttributesWithSpecialValidationForTheType;
            }
        }

        protected override Dictionary<short, string> AIDToElemNames
        {
            get
            {
                lock (AIDToElemNamesLock)
                {
                    if (aidToElemNamesForTheType == null)
                    {
                        // The dictionary is filled by InitAIDToElemNames while the lock is still
                        // held, so other threads wait until it is complete.
                        aidToElemNamesForTheType = new Dictionary<short, string>();
                        InitAIDToElemNames();
                    }
                }
                return aidToElemNamesForTheType;
            }
        }

        private void InitAIDToElemNames()
        {
            // Dictionary.Add throws ArgumentException if the base map already contains any of the
            // IDs added below. Element names may repeat, such as min, max and dp; only the IDs
            // must be unique.
            foreach (KeyValuePair<short, string> keyValuePair in base.AIDToElemNames)
            {
                aidToElemNamesForTheType.Add(keyValuePair.Key, keyValuePair.Value);
            }

            aidToElemNamesForTheType.Add((short)AttributeID.DEVICE_TYPE, "device_type");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA, "air_device_dimension_data");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA_FNC, "function");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA_D1, "dim1");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA_D2, "dim2");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA_QV, "qv");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA_QVMIN, "min");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA_QVMAX, "max");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA_DP, "dp");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA_DPMIN, "min");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA_DPMAX, "max");
            aidToElemNamesForTheType.Add((short)AttributeID.AIR_DEVICE_DIM_DATA_UNIT, "unit");
            aidToElemNamesForTheType.Add((short)AttributeID.CUSTOM_ATTRIBUTES, "custom_attributes");
            aidToElemNamesForTheType.Add((short)AttributeID.CUSTOM_ATTRIBUTES_ATTRIBUTE, "attribute");
            aidToElemNamesForTheType.Add((short)AttributeID.CND_DEVICE_DIM_DATA, "cn_device_dimension_data");
            aidToElemNamesForTheType.Add((short)AttributeID.HND_DEVICE_DIM_DATA, "hn_device_dimension_data");
            aidToElemNamesForTheType.Add((short)AttributeID.CND_DEVICE_DIM_DATA_DN, "dn");
            aidToElemNamesForTheType.Add((short)AttributeID.DPCURVES, "dp_curve");
            aidToElemNamesForTheType.Add((short)AttributeID.ADPCURVES, "adp_curves");
            aidToElemNamesForTheType.Add((short)AttributeID.ADPCURVES_ADPCURVE, "adp_curve");
            aidToElemNamesForTheType.Add((short)AttributeID.CD_DP_CURVE, "cn_dp_curve");
            aidToElemNamesForTheType.Add((short)AttributeID.HD_DP_CURVE, "hn_dp_curve");
            aidToElemNamesForTheType.Add((short)AttributeID.ADPCURVES_ADPCURVE_A, "a");
            aidToElemNamesForTheType.Add((short)AttributeID.ADPCURVES_ADPCURVE_QV, "qv");
            aidToElemNamesForTheType.Add((short)AttributeID.ADPCURVES_ADPCURVE_DP, "dp");
            aidToElemNamesForTheType.Add((short)AttributeID.QPDAIREXPONENT, "qpd_air_dp_exponent");
            aidToElemNamesForTheType.Add((short)AttributeID.QPDCNEXPONENT, "qpd_cn_dp_exponent");
            aidToElemNamesForTheType.Add((short)AttributeID.QPDHNEXPONENT, "qpd_hn_dp_exponent");
            aidToElemNamesForTheType.Add((short)AttributeID.QV_DP_POINTS, "qv_dp_points");
            aidToElemNamesForTheType.Add((short)AttributeID.QV_DP_POINTS_POINT, "point");
            aidToElemNamesForTheType.Add((short)AttributeID.QV_DP_POINTS_SYSTEM, "system");
            aidToElemNamesForTheType.Add((short)AttributeID.QV_DP_POINTS_SYSTEM_SUPPLY, "SUPPLY");
            aidToElemNamesForTheType.Add((short)AttributeID.QV_DP_POINTS_SYSTEM_OUTDOOR, "OUTDOOR");
            aidToElemNamesForTheType.Add((short)AttributeID.QV_DP_POINTS_SYSTEM_EXTRACT, "EXTRACT");
            aidToElemNamesForTheType.Add((short)AttributeID.QV_DP_POINTS_SYSTEM_EXHAUST, "EXHAUST");
            aidToElemNamesForTheType.Add((short)AttributeID.QV_DP_POINTS_FANSPEED, "fan_speed");
            aidToElemNamesForTheType.Add((short)AttributeID.QV_DP_POINTS_DP, "dp");
            aidToElemNamesForTheType.Add((short)AttributeID.DEV_VOLTAGE, "voltage");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS, "qv_dp_lw_points");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_POINT, "point");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_SYSTEM, "system");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_SYSTEM_SUPPLY, "SUPPLY");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_SYSTEM_OUTDOOR, "OUTDOOR");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_SYSTEM_EXTRACT, "EXTRACT");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_SYSTEM_EXHAUST, "EXHAUST");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_REFLW, "lw_reference_level");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_LW63, "lw63");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_LW125, "lw125");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_LW250, "lw250");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_LW500, "lw500");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_LW1000, "lw1000");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_LW2000, "lw2000");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_LW4000, "lw4000");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_LW8000, "lw8000");
            aidToElemNamesForTheType.Add((short)AttributeID.QVDPLWPOINTS_FAN, "a");
            aidToElemNamesForTheType.Add((short)AttributeID.DLW, "dlw");
            aidToElemNamesForTheType.Add((short)AttributeID.ADLW, "adlw");
            aidToElemNamesForTheType.Add((short)AttributeID.ADLW_ADLWS, "adlws");
        }

        #region Filling

        public override bool Fill(XElement variantInfo)
        {
            // A null element returns false before the base fill runs.
            if (variantInfo == null)
            {
                return false;
            }
            bool ret = base.Fill(variantInfo);
            // Each filled variant gets the non-active-devices ventilation category, provided the
            // attribute key exists.
            SetValueForAttributeIfKeyExist(eaid.GetMCName(eaid.AttributeID.VENTILATION_CATEGORY),
                (Int16)eaid.VENTCATID.VENTILATION_CATEGORY_NON_ACTIVE_DEVICES);
            short[] DpList = new short[] {
                (short)AttributeID.QPDAIREXPONENT,
                (short)AttributeID.QPDCNEXPONENT,
                (short)AttributeID.QPDHNEXPONENT
            };
            foreach (short itemFromDpList in DpList)
            {
                // The single | does not short-circuit, so each Set or Fill call always runs. A
                // failure lowers ret only when the attribute is mandatory, while optional
                // attributes are loaded but never count against the result.
                ret &= !MandatoryAttributes.Contains(itemFromDpList) | SetAttribute(variantInfo,
                    typeof(XElement), itemFromDpList);
            }

            // The dimension data is filled before FinishFillDimDatasUsingQmodel, which overwrites
            // d1 and d2 with the values derived from the duct ports.
            ret &= !MandatoryAttributes.Contains((short)AttributeID.AIR_DEVICE_DIM_DATA) |
                FillAirDeviceDimensionData(variantInfo);
            ret &= !MandatoryAttributes.Contains((short)AttributeID.CND_DEVICE_DIM_DATA) |
                FillCnDeviceDimensionData(variantInfo);
            ret &= !MandatoryAttributes.Contains((short)AttributeID.HND_DEVICE_DIM_DATA) |
                FillHnDeviceDimensionData(variantInfo);
            // Updating NofDuctConnections is here
            ret &= FinishFillDimDatasUsingQmodel();
            // The curves are filled after the dimension data. FillADpCurvesOrDpCurves also copies
            // ADPCURVES into ADpCurvesList, and FillQvDpLwPoints reads that attribute later on.
            ret &= !(MandatoryAttributes.Contains((short)AttributeID.DPCURVES) ||
                MandatoryAttributes.Contains((short)AttributeID.ADPCURVES)) | FillADpCurvesOrDpCurves(variantInfo);
            ret &= !MandatoryAttributes.Contains((short)AttributeID.CD_DP_CURVE) |
                FillCnCurve(variantInfo);
            ret &= !MandatoryAttributes.Contains((short)AttributeID.HD_DP_CURVE) |
                FillHnCurve(variantInfo);
            ret &= !MandatoryAttributes.Contains((short)AttributeID.QV_DP_POINTS) |
                FillQvDpLwPoints(variantInfo);
            ret &= !(MandatoryAttributes.Contains((short)AttributeID.DLW) ||
                MandatoryAttributes.Contains((short)AttributeID.ADLW)) | FillSoundDamping(variantInfo);
            return ret;
        }

        protected override bool FinishFillDimDatasUsingQmodel()
        {
            bool ret = true;
            // Only runs with a supported Qmodel. For active products d1 and d2 are zeroed, so
            // UpdateDNForDeviceDimData sets them from the ports.
            if (HasSupportedQmodel())
            {
                try
                {
                    GeneralVentilationProduct prod = Parent as GeneralVentilationProduct;
                    if (prod != null && prod.IsActive)
                    {
                        ProductAttribute airProAt;
                        if (TryGetAttribute((short)AttributeID.AIR_DEVICE_DIM_DATA, out airProAt) && airProAt.IsValueSet)
                        {
                            AirDeviceDimData airData = airProAt.GetValue<AirDeviceDimData>();
                            airData.d1 = 0;
                            airData.d2 = 0;
                        }
                        UpdateDNForDeviceDimData();
                    }
                }
                catch (Exception)
                {
                    // An exception makes the fill fail only if the cooling or the heating
                    // dimension data is mandatory.
                    ret &= !MandatoryAttributes.Contains((short)AttributeID.CND_DEVICE_DIM_DATA)
                        && !MandatoryAttributes.Contains((short)AttributeID.HND_DEVICE_DIM_DATA);
                }
            }
            return ret;
        }

        protected override bool FillADpCurvesOrDpCurves(XElement parentElem)
        {
            bool ret = base.FillADpCurvesOrDpCurves(parentElem);
            ProductAttribute attr;
            // A successful base fill with a non-null ADPCURVES value replaces ADpCurvesList with a
            // copy of that array.
            if (ret && TryGetAttribute((short)AttributeID.ADPCURVES, out attr))
            {
                ADpCurves[] adpcurvesArray = attr.GetValue<ADpCurves[]>();
                if (adpcurvesArray != null)
                {
                    this.ADpCurvesList = new List<ADpCurves>(adpcurvesArray);
                }
            }
            return ret;
        }

        protected QvDpPointsExtension ParseQvDpPoint(XElement qvDpPointElem)
        {
            QvDpPoints qvDpPoint = base.ParseQvDpPoint(qvDpPointElem);
            QvDpPointsExtension val = null;
            try
            {
                // A point is returned only for IsUsingFlow codes. For other codes, and when
                // parsing throws, null is returned, which AddQvDpPoint counts as a failure.
                if (IsUsingFlow)
                {
                    val = new QvDpPointsExtension()
                    {
                        Qv = qvDpPoint.Qv,
                        Dp = qvDpPoint.Dp,
                    };
                }
            }
            catch (Exception)
            {
                val = null;
            }
            return val;
        }

        /// <summary>
        /// FillQvDpPoints is called to initial read and update the list of QvDpPoints
        /// </summary>
        /// <param name="parentElem"></param>
        /// <returns></returns>
        protected bool FillQvDpPoints(XElement parentElem)
        {
            bool ret = true;
            try
            {
                XElement qvDpPointsElem = GetXElement(parentElem, (short)AttributeID.QV_DP_POINTS);
                if (qvDpPointsElem == null)
                {
                    ret = false;
                }
                else
                {
                    // Reading .Value throws when the system attribute is missing. The catch below
                    // turns that into false.
                    string system = GetXAttribute(qvDpPointsElem, (short)AttributeID.QV_DP_POINTS_SYSTEM).Value;
                    foreach (XElement qvDpPointElem in GetXElements(qvDpPointsElem, (short)AttributeID.QV_DP_POINTS_POINT))
                    {
                        // Points are appended to the existing QvDpPointsList, which is not cleared
                        // first. QvDpPointsListToArray then chooses DPCURVES or QV_DP_POINTS and
                        // assigns IsSeveralPressurePoints.
                        ret &= AddQvDpPoint(ParseQvDpPoint(qvDpPointElem), system);
                    }
                    QvDpPointsListToArray();
                }
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        protected bool AddQvDpPoint(QvDpPointsExtension qvDpPoint, string system)
        {
            bool ret = true;
            // Fails on a null point or an empty system. Otherwise the point is appended whatever
            // the system value is.
            if (qvDpPoint == null || string.IsNullOrEmpty(system))
            {
                ret = false;
            }
            else
            {
                try
                {
                    system = system.ToUpper();
                    QvDpPointsList.Add(qvDpPoint);
                }
                catch (Exception)
                {
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// FillQvDpLwPoints is called to initial read and update the list of QvDpLwPointsGeneral
        /// </summary>
        /// <param name="parentElem"></param>
        /// <returns></returns>
        protected bool FillQvDpLwPoints(XElement parentElem)
        {
            bool ret = true;
            try
            {
                XElement qvDpLwPointsElem = GetXElement(parentElem, (short)AttributeID.QVDPLWPOINTS);
                if (qvDpLwPointsElem == null)
                {
                    ret = false;
                }
                else
                {
                    // The system value is read and upper-cased. A missing system attribute throws,
                    // and the catch then clears QvDpLwPointsList.
                    string currentSystem = GetXAttribute(qvDpLwPointsElem, (short)AttributeID.QVDPLWPOINTS_SYSTEM).Value.ToUpper();
                    foreach (XElement qvDpLwPointElem in GetXElements(qvDpLwPointsElem, (short)AttributeID.QVDPLWPOINTS_POINT))
                    {
                        ret &= AddQvDpLwPoint(ParseQvDpLwPoint(qvDpLwPointElem), currentSystem);
                    }
                    // The air exponent defaults to 2.0 and is also stored when unset, so later
                    // reads find the same value.
                    float valveKStepCorr = 2.0f;
                    ProductAttribute powerAttr;
                    if (TryGetAttribute(eaid.GetMCName(eaid.AttributeID.QPDAIREXPONENT), out powerAttr))
                    {
                        if (powerAttr.IsValueSet)
                        {
                            valveKStepCorr = powerAttr.GetValue<float>();
                        }
                        else
                        {
                            powerAttr.SetValue<float>(valveKStepCorr);
                        }
                    }
                    ProductAttribute adpCurvesAttr;
                    TryGetAttribute(eaid.GetMCName(eaid.AttributeID.ADPCURVES), out adpCurvesAttr);
                    // adpcurves is null when the attribute or its value is missing.
                    List<ADpCurves> adpcurves = adpCurvesAttr?.GetValue<ADpCurves[]>()?.ToList();
                    if (ret)
                    {
                        // Custom operations only run after all points were added successfully.
                        // Unknown operations and unsupported ones throw, and the outer catch then
                        // clears the list and returns false.
                        eaid.CustomOperation[] cos = GetCustomOperations(qvDpLwPointsElem);
                        if (cos != null)
                        {
                            foreach (eaid.CustomOperation co in cos)
                            {
                                switch (co)
                                {
                                    case eaid.CustomOperation.Unknown:
                                        throw new ArgumentOutOfRangeException("Unknown operation. (Custom operations given: " + qvDpLwPointsElem?.Value + ".)");
                                    case eaid.CustomOperation.FixSoundDataWithoutNewMinAndMax:
                                        FixQvDpLwPointsAndADpCurves(adpcurves, QvDpLwPointsList,
                                            valveKStepCorr, false);
                                        break;
                                    case eaid.CustomOperation.FixSoundData:
                                        FixQvDpLwPointsAndADpCurves(adpcurves, QvDpLwPointsList,
                                            valveKStepCorr, true);
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException("Not supported operation '" + co + "'.");
                                }
                            }
                        }
                    }
                    if (ret)
                    {
                        // The points are kept only if some point has a non-zero Dp and some point,
                        // not necessarily the same one, has a non-zero Qv. Otherwise the list is
                        // emptied and nothing is written.
                        if (QvDpLwPointsList.Exists(p => p.DpAsFloat != 0) && QvDpLwPointsList.Exists(p => p.QvAsFloat != 0))
                        {
                            QvDpLwPointsListToArray();
                        }
                        else
                        {
                            QvDpLwPointsList.Clear();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure leaves QvDpLwPointsList empty, so no partial point set reaches the
                // attributes.
                ret = false;
                QvDpLwPointsList.Clear();
            }
            return ret;
        }

        /// <summary>
        /// AddQvDpLwPoint is called to add one parsed point to the list of QvDpLwPointsGeneral.
        /// </summary> 
        /// <param name="qvDpLwPoint"></param>
        /// <param name="system"></param>
        /// <returns></returns>
        protected bool AddQvDpLwPoint(QvDpLwPointsGeneral qvDpLwPoint, string system)
        {
            bool ret = true;
            // Fails on a null point or an empty system. Otherwise the point is appended whatever
            // the system value is.
            if (qvDpLwPoint == null || string.IsNullOrEmpty(system))
            {
                ret = false;
            }
            else
            {
                try
                {
                    system = system.ToUpper();
                    QvDpLwPointsList.Add(qvDpLwPoint);
                }
                catch (Exception)
                {
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// FillCnDeviceDimensionData calls FillCnDeviceDimensionData in Variant.
        /// Also IsCooling = true.
        /// </summary>
        /// <param name="parentElem"></param>
        /// <returns></returns>
        protected virtual bool FillCnDeviceDimensionData(XElement parentElem)
        {
            // A successful fill sets IsCooling to true. A failure never resets it to false.
            bool ret = base.FillCnDeviceDimensionData(parentElem);
            if (ret)
            {
                IsCooling = true;
            }
            return ret;
        }
        /// <summary>
        /// FillHnDeviceDimensionData calls FillHnDeviceDimensionData in Variant.
        /// Also IsHeating = true.
        /// </summary>
        /// <param name="parentElem"></param>
        /// <returns></returns>
        protected virtual bool FillHnDeviceDimensionData(XElement parentElem)
        {
            // A successful fill sets IsHeating to true. A failure never resets it to false.
            bool ret = base.FillHnDeviceDimensionData(parentElem);
            if (ret)
            {
                IsHeating = true;
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Validate is called before saving variant in project 
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // Adds no checks of its own, so the result is exactly the base validation result.
            if (!base.Validate())
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
