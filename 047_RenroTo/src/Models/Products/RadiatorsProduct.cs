/*
 * Keeps list views of a radiator's stored array attributes (shapes, water volumes, effective
 * areas, thermal outputs) and converts them back before saving. ProductUpdateAfterRead builds the
 * lists from the attributes, and ProductUpdateBeforeSave writes them back ahead of the base save,
 * so edits to the lists reach the attributes only when a save follows. The Params float list also
 * acts as a mode flag: a first element of 6 marks thermal output stored as triplets that are read
 * into ThermalOutputList, and any other first value counts as EN422 mode. Several properties act
 * only for the CHEATING_RADIATOR class ID.
 */
using Log4NetWrapper;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenroTo.Models.Products
{
    public class RadiatorsProduct : CodeStructProduct
    {
        public List<Rectangles> WaterVolumeList { get; set; }

        public List<Rectangles> ThermalOutputList { get; set; }

        public List<EffectiveArea> EffectiveAreas { get; set; }

        /// <summary>
        /// Reads true unless the class is CHEATING_RADIATOR and Params starts with 6, so an empty
        /// or null list also reads true. Setting replaces Params with a new empty list and then
        /// writes the flag through SetValueForAttributeIfKeyExist, so any stored triplets are
        /// discarded.
        /// </summary>
        public bool IsThermalOutputUsingEN422
        {
            set
            {
                if (base.ClassID == cid.CHEATING_RADIATOR)
                {
                    this.Attributes["Params"].SetValue(new List<float>());
                    if (value)
                    {
                        this.SetValueForAttributeIfKeyExist("Params", 2f, 0, 6);
                    }
                    else
                    {
                        this.SetValueForAttributeIfKeyExist("Params", 6f, 0, 3);
                    }
                }
            }
            get
            {
                bool isEN422 = true;
                if (base.ClassID == cid.CHEATING_RADIATOR)
                {
                    List<float> paramsAttribute = this.Attributes["Params"].GetValue<List<float>>();
                    if (paramsAttribute != null && paramsAttribute.Count > 0 && this.Attributes["Params"].GetValue<List<float>>()[0] == 6f)
                    {
                        isEN422 = false;
                    }
                }
                return isEN422;
            }
        }

        /// <summary>
        /// The getter is false only for CHEATING_RADIATOR with the byte at 0. Any other byte value,
        /// or any other class, reads true.
        /// </summary>
        public bool IsVolumeForSeparateHeights
        {
            set
            {
                if (base.ClassID == cid.CHEATING_RADIATOR)
                {
                    // Boolean sets 1 for Heights and 0 for Widths.
                    this.Attributes["McrIsVolumeForHeights"].SetValue<byte>(value ? (byte)1 : (byte)0);
                }
            }
            get
            {
                bool isSeparateHeights = true;
                if (base.ClassID == cid.CHEATING_RADIATOR && this.Attributes["McrIsVolumeForHeights"].GetValue<byte>() == 0)
                {
                    isSeparateHeights = false;
                }
                return isSeparateHeights;
            }
        }

        /// <summary>
        /// The setter writes the inverse of IsVolumeForSeparateHeights, and the getter is false
        /// only when the byte is 1. For bytes 0 and 1 the two properties are opposite, while for
        /// other byte values or other classes both read true.
        /// </summary>
        public bool IsVolumeForSeparateSizes
        {
            set
            {
                if (base.ClassID == cid.CHEATING_RADIATOR)
                {
                    // Boolean sets 1 for Heights and 0 for Widths.
                    this.Attributes["McrIsVolumeForHeights"].SetValue<byte>(value ? (byte)0 : (byte)1);
                }
            }
            get
            {
                bool isVolumeForSeparateHeights = true;
                if (base.ClassID == cid.CHEATING_RADIATOR && this.Attributes["McrIsVolumeForHeights"].GetValue<byte>() == 1)
                {
                    isVolumeForSeparateHeights = false;
                }
                return isVolumeForSeparateHeights;
            }
        }

        /// <summary>
        /// The base read runs before the lists are built from the attributes, and ThermalOutputList
        /// is built last, from Params.
        /// </summary>
        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            this.UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);

            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
            ShapeList = this.RectanglesArrayToList();
            DistinctShapeList = this.DistinctRectanglesArrayToList();
            RectangleRangeList = this.RectangleRangeArrayToList();
            EffectiveAreas = this.EffectiveAreaArrayToList();
            // When only ShapeList holds data, the distinct list is filled with the same Rectangles
            // objects. For example, three shapes with no distinct or range entries give three
            // distinct entries.
            if (ShapeList.Count > 0 && DistinctShapeList.Count == 0 && RectangleRangeList.Count == 0)
            {
                foreach (Rectangles shape in ShapeList)
                {
                    DistinctShapeList.Add(shape);
                }
            }
            this.WaterVolumeList = this.WaterVolumeRectanglesArrayToList();
            this.InitializeThermalOutputList();
        }

        /// <summary>
        /// A byte of 0 is raised to 1 through the setter, so new radiators start in
        /// separate-heights mode. Params and volumeParams start empty, and the save step later
        /// writes the 6 flag into the empty Params.
        /// </summary>
        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            if (base.ClassID == cid.CHEATING_RADIATOR)
            {
                if (this.Attributes["McrIsVolumeForHeights"].GetValue<byte>() == 0)
                {
                    this.IsVolumeForSeparateHeights = true;
                }
                this.Attributes["Params"].SetValue(new System.Collections.Generic.List<float>());
                this.Attributes["volumeParams"].SetValue(new System.Collections.Generic.List<float>());
            }
        }

        /// <summary>
        /// Every list is written back to its attribute before Params is checked and before the base
        /// save.
        /// </summary>
        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            this.UpdateQmodelParamsFromDimensions();
            this.RectanglesListToArray();
            this.DistinctShapeListToArray();
            this.RectangleRangeListToArray();
            this.WaterVolumeRectanglesListToArray();
            this.EffectiveAreaListToArray();

            ProductAttribute outputAttribute = null;
            this.TryGetAttribute(CommonUtils.GetName<Mcr_Params_db>(Mcr_Params_db.Key), out outputAttribute);
            if (outputAttribute != null)
            {
                List<float> outputValues = outputAttribute.GetValue<List<float>>();
                if (outputValues != null)
                {
                    // There are three cases. An empty list gets the 6 flag written. Non-EN422 mode
                    // rebuilds Params from ThermalOutputList. EN422 mode with a leading 2 and more
                    // than five entries drops the value at index 5, so 7 entries become 6.
                    if (outputValues.Count == 0)
                    {
                        this.SetValueForAttributeIfKeyExist("Params", 6f, 0, 3);
                    }
                    else if (!this.IsThermalOutputUsingEN422)
                    {
                        this.ThermalOutputToParams();
                    }
                    else if (outputValues[0] == 2f && outputValues.Count > 5)
                    {
                        outputValues.RemoveAt(5);
                    }

                }
            }
            base.ProductUpdateBeforeSave(updateVersion);
        }

        public override void HandleExcludeApplication(string exclude = "")
        {
            if (exclude.Equals(String.Empty))
            {
                if (this.IsLodOnly)
                {
                    base.HandleExcludeApplication("MC182,MRV182");
                }
                else
                {
                    base.HandleExcludeApplication("MC161,MRV151");
                }
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        /// <summary>
        /// Each stored item is cast to CMcrRectanglesWV and copied into a Rectangles with width,
        /// height and volume. A missing attribute, or a null value, gives an empty list.
        /// </summary>
        public List<Rectangles> WaterVolumeRectanglesArrayToList()
        {
            ProductAttribute waterVolumeAttribute = null;
            this.TryGetAttribute(CommonUtils.GetName<Mcr_volumeRect_db>(Mcr_volumeRect_db.Key), out waterVolumeAttribute);
            List<Rectangles> rectanglesList = new List<Rectangles>();
            if (waterVolumeAttribute != null && waterVolumeAttribute.GetValue<object[]>() != null)
            {
                foreach (CMcrRectanglesWV rectangle in waterVolumeAttribute.GetValue<object[]>())
                {
                    Rectangles newRectangles = new Rectangles(rectangle.Width, rectangle.Height, rectangle.Volume);
                    rectanglesList.Add(newRectangles);
                }
            }
            return rectanglesList;
        }

        /// <summary>
        /// A null WaterVolumeList stores an empty array. Width and height go through short casts,
        /// so only values within -32768..32767 come back unchanged.
        /// </summary>
        public void WaterVolumeRectanglesListToArray()
        {
            List<CMcrRectanglesWV> rectanglesList = new List<CMcrRectanglesWV>();
            if (this.WaterVolumeList != null)
            {
                foreach (Rectangles rectangle in this.WaterVolumeList)
                {
                    CMcrRectanglesWV newRectangles = new CMcrRectanglesWV();
                    newRectangles.Width = (short)rectangle.WidthAsLong;
                    newRectangles.Height = (short)rectangle.HeightAsLong;
                    newRectangles.Volume = rectangle.VolumeAsFloat;
                    rectanglesList.Add(newRectangles);
                }
            }
            ProductAttribute waterVolumeAttribute = null;
            if (this.TryGetAttribute(CommonUtils.GetName<Mcr_volumeRect_db>(Mcr_volumeRect_db.Key), out waterVolumeAttribute))
            {
                waterVolumeAttribute.SetValue<object[]>(rectanglesList.ToArray());
            }
        }

        public void InitializeThermalOutputList()
        {
            this.ThermalOutputList = new List<Rectangles>();
            if (!this.IsThermalOutputUsingEN422)
            {
                ProductAttribute paramsAttribute = null;
                this.TryGetAttribute(CommonUtils.GetName<Mcr_Params_db>(Mcr_Params_db.Key), out paramsAttribute);
                if (paramsAttribute != null && paramsAttribute.GetValue<List<float>>() != null)
                {
                    // The layout after the flag is triplets of height, FiiN and N. The loop reads
                    // every whole triplet: with Count 7 (flag plus two triplets) i=1 and i=4 are
                    // read.
                    for (int i = 1; i <= paramsAttribute.GetValue<List<float>>().Count - 3; i += 3)
                    {
                        // The float height is truncated toward zero into a long, and width and
                        // volume stay 0.
                        long height = (long)paramsAttribute.GetValue<List<float>>()[i];
                        Rectangles newRectangles = new Rectangles(0, height, 0);
                        newRectangles.FiiNAsFloat = paramsAttribute.GetValue<List<float>>()[i + 1];
                        newRectangles.NValueAsFloat = paramsAttribute.GetValue<List<float>>()[i + 2];
                        ThermalOutputList.Add(newRectangles);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Params with 6 first and then one triplet per row, leaving out rows where FiiN
        /// or N is 0. For example, rows (600, 50, 1.3) and (900, 0, 1.2) give [6, 600, 50, 1.3].
        /// Heights are written from HeightAsLong as whole numbers.
        /// </summary>
        public void ThermalOutputToParams()
        {
            List<float> paramsAttribute = new List<float>() { 6f };
            foreach (Rectangles rectangle in this.ThermalOutputList)
            {
                if (rectangle.FiiNAsFloat != 0 && rectangle.NValueAsFloat != 0)
                {
                    paramsAttribute.Add(rectangle.HeightAsLong);
                    paramsAttribute.Add(rectangle.FiiNAsFloat);
                    paramsAttribute.Add(rectangle.NValueAsFloat);
                }
            }
            ProductAttribute productAttribute = null;
            this.TryGetAttribute(CommonUtils.GetName<Mcr_Params_db>(Mcr_Params_db.Key), out productAttribute);
            if (productAttribute != null)
            {
                productAttribute.SetValue<List<float>>(paramsAttribute);
            }
        }

        /// <summary>
        /// The clone is run through ProductUpdateAfterRead, with this product's ClassID and
        /// QbaseController.Current, so its list properties are rebuilt from the copied attributes.
        /// </summary>
        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            RadiatorsProduct cloneProduct = (RadiatorsProduct)base.Clone<RadiatorsProduct>(selectedAttributes, cloneClassID, selectedDatasets);

            cloneProduct.ProductUpdateAfterRead(this.ClassID, QbaseController.Current, true);
            return cloneProduct;
        }

        public void InitializeEffectiveAreas()
        {
            if (this.Attributes["EffectiveArea"] is null || this.Attributes["EffectiveArea"].IsValueSet == false)
            {
            }
        }

        /// <summary>
        /// Writes straight to the EffectiveArea attribute without updating EffectiveAreas. A later
        /// save rewrites the attribute from EffectiveAreas whenever that list is not null.
        /// </summary>
        public void SetEffectiveAreas(List<EffectiveArea> effectiveAreas)
        {
            List<CEffectiveArea> cEffectiveAreaList = new List<CEffectiveArea>();
            foreach (EffectiveArea item in effectiveAreas)
            {
                cEffectiveAreaList.Add(item.CEffectiveArea);
            }
            this.Attributes["EffectiveArea"].SetValue(cEffectiveAreaList.ToArray());
        }

        /// <summary>
        /// Each item is cast to CEffectiveArea and wrapped in an EffectiveArea. A missing
        /// attribute, or a null value, gives an empty list.
        /// </summary>
        public List<EffectiveArea> EffectiveAreaArrayToList()
        {
            ProductAttribute attribute = null;
            this.TryGetAttribute(CommonUtils.GetName<Mcr_EffectiveArea_db>(Mcr_EffectiveArea_db.Key), out attribute);
            List<EffectiveArea> list = new List<EffectiveArea>();
            if (attribute != null && attribute.GetValue<object[]>() != null)
            {
                foreach (object item in attribute.GetValue<object[]>())
                {
                    EffectiveArea effectiveArea = new EffectiveArea((CEffectiveArea)item);
                    list.Add(effectiveArea);
                }
            }
            return list;
        }

        public void EffectiveAreaListToArray()
        {
            // An empty list stores an empty array, so removing the last area is saved. A null list
            // was never read into, so the stored array is left unchanged.
            if (this.EffectiveAreas != null)
            {
                List<CEffectiveArea> cEffectiveAreaList = new List<CEffectiveArea>();
                foreach (Models.OverridedMagiQpd.EffectiveArea effectiveArea in this.EffectiveAreas)
                {
                    cEffectiveAreaList.Add(effectiveArea.CEffectiveArea);
                }
                ProductAttribute attribute = null;
                if (this.TryGetAttribute(CommonUtils.GetName<Mcr_EffectiveArea_db>(Mcr_EffectiveArea_db.Key), out attribute))
                {
                    attribute.SetValue<object[]>(cEffectiveAreaList.ToArray());
                }
            }
        }

        /// <summary>
        /// Replaces any unsaved areas with an empty list.
        /// </summary>
        public void InitializeEffectiveAreaList()
        {
            this.EffectiveAreas = new List<EffectiveArea>();
        }
    }
}
