using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using RenroTo.Utils;
using RenroTo.ProductBase;
using RenroTo.Models.OverridedMagiQpd;
using MagiQpdSrv;
using static RenroTo.Utils.CommonUtils;

namespace RenroTo.Models.Products
{
    public class PumpProduct : Product
    {

        private PumpType pumptype;
        public PumpType PumpType
        {
            get
            {
                if (pumptype == 0)
                {
                    pumptype = (PumpType)GetFuncCode();
                }
                return pumptype;
            }

            set
            {
                if (value != pumptype)
                {
                    SetFuncCode(value);
                    pumptype = value;
                }
            }
        }

        private short GetFuncCode()
        {
            if (this.Variants != null && this.Variants.Count > 0)
            {
                ProductAttribute attribute;
                Variants.First().TryGetAttribute((short)MagiQDIM.FACTORY_ID.DHNDATA, out attribute);

                if (attribute != null)
                {
                    HnDeviceDimData dimData = (HnDeviceDimData)attribute.GetValue<object>();
                    if (dimData != null)
                    {
                        return dimData.Func;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        private void SetFuncCode(PumpType type)
        {
            if (type == PumpType.IsFixedPump || pumptype == PumpType.IsFixedPump)
            {
                if (!(Variants[0].Attributes["HnDeviceDimData"].GetValue<object>() is HnDeviceDimData hnDeviceDim))
                {
                    hnDeviceDim = new HnDeviceDimData { Func = (short)type };
                }
                hnDeviceDim.Func = (short)type;
                Variants[0].Attributes["HnDeviceDimData"].SetValue<object>(hnDeviceDim);

                Attributes["HnDeviceDimData"].SetValue<object>(new HnDeviceDimData { Func = (short)type });
                Variants[0].Attributes["aDpCurves"].Clear();
                Variants[0].Attributes["QvDpPointsPump"].Clear();
                Variants[0].Attributes["QvDpPoints"].Clear();
            }
            else
            {
                HnDeviceDimData hnDeviceDim1 = Variants[0].Attributes["HnDeviceDimData"].GetValue<object>() as HnDeviceDimData;
                if (hnDeviceDim1 == null)
                {
                    hnDeviceDim1 = new HnDeviceDimData { Func = (short)type };
                }
                else
                {
                    hnDeviceDim1.Func = (short)type;
                }
                Attributes["HnDeviceDimData"].SetValue<object>(hnDeviceDim1);
                foreach (Variant variant in Variants)
                {
                    HnDeviceDimData hnDeviceDim2 = variant.Attributes["HnDeviceDimData"].GetValue<object>() as HnDeviceDimData ?? new HnDeviceDimData();
                    hnDeviceDim2.Func = (short)type;
                    variant.Attributes["HnDeviceDimData"].SetValue<object>(hnDeviceDim2);
                }
            }
        }

        public override void HandleExcludeApplication(string exclude = "")
        {
            if (exclude.Equals(string.Empty))
            {
                if (this.PumpType != PumpType.IsFixedPump)
                {
                    base.HandleExcludeApplication("MC200,MRV200");
                }
                else if (IsLodOnly)
                {
                    base.HandleExcludeApplication("MC182,MRV182");
                }
                else
                {
                    base.HandleExcludeApplication("MC141,MRV142");
                }
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }

        }

        public override void MoveValuesToVariant(Variant variant)
        {
            //move hn data
            ProductAttribute productAttribute;
            ProductAttribute variantAttribute;
            if (TryGetAttribute(GetName(new { HnDeviceDimData = (short)MagiQDIM.FACTORY_ID.DHNDATA }), out productAttribute)
                && variant.TryGetAttribute(GetName(new { HnDeviceDimData = (short)MagiQDIM.FACTORY_ID.DHNDATA }), out variantAttribute))
            {
                variantAttribute.SetValue<object>(productAttribute.GetValue<object>());
                productAttribute.SetValue<object>(null);
            }
            //move product connection points
            ProductAttribute productAttachmentPointsAttribute;
            ProductAttribute variantAttachmentPointsAttribute;
            if (TryGetAttribute(GetName(new { cProdConnectionPoints = (short)1657 }), out productAttachmentPointsAttribute)
                && variant.TryGetAttribute(GetName(new { cProdConnectionPoints = (short)1657 }), out variantAttachmentPointsAttribute))
            {
                variantAttachmentPointsAttribute.SetValue(productAttachmentPointsAttribute.GetValue<object[]>());
                productAttachmentPointsAttribute.SetValue<object>(null);
            }
            ProductAttribute productAttachmentsAttribute;
            ProductAttribute variantAttachmentAttribute;
            if (TryGetAttribute(GetName(new { attachments = (short)1694 }), out productAttachmentsAttribute) && variant.TryGetAttribute(GetName(new { attachments = (short)1694 }), out variantAttachmentAttribute))
            {
                variantAttachmentAttribute.SetValue<object>(productAttachmentsAttribute.GetValue<object>());
                productAttachmentsAttribute.SetValue<object>(null);
            }
            ProductAttribute productAttachmentAttribute;
            if (TryGetAttribute(GetName(new { attachment = (short)1647 }), out productAttachmentAttribute))
            {
                productAttachmentAttribute.SetValue<object[]>(null);
            }
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            return base.Clone<PumpProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }

        #region Mandatory attributes definition

        private static readonly object MandatoryAttributesLock = new object();
        private static List<short> mandatoryAttributesForTheType = null;
        protected override List<short> MandatoryAttributes
        {
            get
            {
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes);

                        mandatoryAttributesForTheType.AddRange(new short[]
                        {
                        });

#if DEBUG
                        if (mandatoryAttributesForTheType.Exists(item => mandatoryAttributesForTheType.FindIndex(pred => pred == item) != mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                            throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
#endif
                        //This is a special case for pump. Spelling is set to Other by the designer
                        //but it is optional from the net-controller point of view and the value will not be used.
                        mandatoryAttributesForTheType.Remove((short)MagiQDIM.FACTORY_ID.SPELLING);
                    }
                }
                return mandatoryAttributesForTheType;
            }
        }

        private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
        private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;
        protected override List<short> MandatoryAttributesWithSpecialValidation
        {
            get
            {
                lock (MandatoryAttributesWithSpecialValidationLock)
                {
                    if (mandatoryAttributesWithSpecialValidationForTheType == null)
                    {
                        mandatoryAttributesWithSpecialValidationForTheType = new List<short>(base.MandatoryAttributesWithSpecialValidation);

                        mandatoryAttributesWithSpecialValidationForTheType.AddRange(new short[]
                        {
                        });
#if DEBUG
                        if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item => mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item) != mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(pred => pred == item)))
                            throw new Exception("There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
#endif
                    }
                }
                return mandatoryAttributesWithSpecialValidationForTheType;
            }
        }

        #endregion

        #region Attribute-Elements naming convention

        private static readonly object AIDToElemNamesLock = new object();
        private static Dictionary<short, string> aidToElemNamesForTheType = null;
        protected override Dictionary<short, string> AIDToElemNames
        {
            get
            {
                lock (AIDToElemNamesLock)
                {
                    if (aidToElemNamesForTheType == null)
                    {
                        aidToElemNamesForTheType = new Dictionary<short, string>();
                        InitAIDToElemNames();
                    }

                }
                return aidToElemNamesForTheType;
            }
        }

        private void InitAIDToElemNames()
        {
            foreach (KeyValuePair<short, string> pair in base.AIDToElemNames)
            {
                aidToElemNamesForTheType.Add(pair.Key, pair.Value);
            }
        }

        #endregion

        #region Product info XML

        public override bool Fill(XElement productInfo)
        {
            if (productInfo == null)
            {
                return false;
            }

            bool res = base.Fill(productInfo);
            ProductAttribute attr = null;
            TryGetAttribute(eaid.GetMCName((short)MagiQDIM.FACTORY_ID.SPELLING), out attr);
            //just set Spelling to Other because the value or language attributes do not exist
            if (attr != null)
            {
                attr.SetValue((short)MagiQDIM.SPELLING.default_other);

            }
            else
            {
                res = false;
            }

            //fill simple set
            short[] namesToFill = new short[] { };
            foreach (short mandAttrId in namesToFill)
            {
                res &= !MandatoryAttributes.Contains(mandAttrId) | SetAttribute(productInfo, typeof(XElement), mandAttrId);
            }

            //fill attributes that need specific set method
            res &= !MandatoryAttributes.Contains((short)MagiQDIM.FACTORY_ID.DHNDATA) | FillHnDeviceDimensionData(productInfo);

            return res;
        }

        #endregion

        #region Validate

        public override bool Validate()
        {
            bool result = true;
            result = base.Validate();
            if (!result) { return false; }
            return result;
        }

        #endregion
    }
}
