// The base of every catalogue product: a BaseElement that owns its variants and is read, cloned and saved through QbaseController.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;

namespace RenroTo.Models
{
    public class Product : BaseElement
    {
        public const string ExcludeApplicationAttributeName = "excludeApplication";

        public Product()
            : base()
        {
            Variants = new List<Variant>();
        }

        public List<Variant> Variants { get; set; }

        public bool IsQmodelChanged { get; set; }

        /// <summary>
        /// True for a product that only carries a level-of-detail geometry and no technical data.
        /// </summary>
        public bool IsLodOnly { get; set; }

        /// <summary>
        /// Selection mode 2: every variant is a product of its own in the applications.
        /// </summary>
        public bool IsSModeTwo() => GetSMode() == 2;

        public bool IsNotSModeTwo()
        {
            return !IsSModeTwo();
        }

        /// <summary>
        /// Writes the applications that must not show this product (for example "MC151,MRV142").
        /// </summary>
        public virtual void HandleExcludeApplication(string exclude = "")
        {
            HandleExcludeApplication(exclude, false);
        }
        /// <summary>The group that owns the product (its BelongToGroup attribute); 0 when it has none.</summary>
        public long GroupId
        {
            get
            {
                ProductAttribute groupId;
                if (TryGetAttribute(eaid.GetMCName((short)eaid.AttributeID.BelongToGroup), out groupId) && groupId.IsValueSet)
                {
                    return Convert.ToInt64(groupId.Value);
                }
                return 0;
            }
        }

        /// <summary>True while the product is edited in the catalogue tool.</summary>
        public bool IsEditEnabled { get; set; }

        public bool IsRoundDuct { get; set; }

        public bool IsRectangleDuct { get; set; }

        /// <summary>A product without a Q-model (no QmodelId_2013).</summary>
        public bool IsQModellessProduct => string.IsNullOrEmpty(GetQmodelName());

        public bool IsSModeOne()
        {
            return GetSMode() == 1;
        }

        private long GetSMode()
        {
            ProductAttribute sMode;
            if (TryGetAttribute(nameof(e.ProductAttributeName.SMode), out sMode) && sMode.IsValueSet)
            {
                return Convert.ToInt64(sMode.Value);
            }
            return 0;
        }

        /// <summary>The sizing mode (eaidSizingMode_LOV_, attribute 1150); 0 when it is not set.</summary>
        public short GetSizingMode()
        {
            ProductAttribute sizingMode;
            if (TryGetAttribute(eaid.eaidSizingMode_LOV_.GetMCName(), out sizingMode) && sizingMode.IsValueSet)
            {
                return Convert.ToInt16(sizingMode.Value);
            }
            return 0;
        }

        public bool IsSizingMode3() => GetSizingMode() == 3;

        public bool IsSizingMode4() => GetSizingMode() == 4;

        public bool IsSizingMode5() => GetSizingMode() == 5;

        public bool IsSizingMode3Or4Or5() => GetSizingMode() is 3 or 4 or 5;

        /// <summary>A product of another manufacturer than the database's own.</summary>
        public bool IsThirdPartyProduct()
        {
            ProductAttribute manufacturer;
            string databaseManufacturer = QbaseController.Current?.Manufacturer;
            if (TryGetAttribute(nameof(e.ProductAttributeName.Manufacturer), out manufacturer))
            {
                string own = manufacturer.GetValue<string>();
                return !string.IsNullOrEmpty(own) && !string.IsNullOrEmpty(databaseManufacturer)
                    && !own.Equals(databaseManufacturer, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        /// <summary>A radiator valve that is built into the radiator (device type BIV).</summary>
        public bool IsIntegratedValveProduct()
        {
            ProductAttribute deviceType;
            return TryGetAttribute(CommonUtils.GetName<CommonAttributeNameMessages>((short)CommonAttributeNameMessages.CAC_DEVICE_TYPE), out deviceType)
                && "BIV".Equals(deviceType.Value);
        }

        /// <summary>Moves the value of one attribute from the product to the variant; the product keeps none.</summary>
        protected void MoveToVariant<T>(string attributeName, Variant variant)
        {
            ProductAttribute productAttribute;
            ProductAttribute variantAttribute;
            if (TryGetAttribute(attributeName, out productAttribute) && variant.TryGetAttribute(attributeName, out variantAttribute))
            {
                variantAttribute.SetValue<T>(productAttribute.GetValue<T>());
                productAttribute.SetValue<T>(default(T));
            }
        }

        /// <summary>The geometry of the product's Q-model, read from the open database.</summary>
        protected Qdraw.C3dGeometry GetGeometry(string qmodelName)
        {
            QbaseController controller = QbaseController.Current;
            if (controller == null || string.IsNullOrEmpty(qmodelName))
                return null;
            MemoryStream model = null;
            controller.Get3DGeometry(qmodelName, ref model);
            if (model == null)
                return null;
            var geometry = new Qdraw.C3dGeometry();
            return geometry.setQModel(ref model) ? geometry : null;
        }

        private string GetQmodelName()
        {
            ProductAttribute qmodelName;
            TryGetAttribute(CommonUtils.GetName(new { QmodelId_2013 = (short)eaid.AttributeID.QmodelId_2013 }), out qmodelName);
            return qmodelName?.GetValue<string>();
        }

        /// <summary>The parameters of the Q-model that the attribute names; null when there is no model.</summary>
        public Qdraw.CQmdParameter[] GetQmodelParamsFromModel(ProductAttribute qmodelName)
        {
            Qdraw.C3dGeometry geometry = GetGeometry(qmodelName?.GetValue<string>());
            Qdraw.CQmdParameter[] parameters = null;
            geometry?.getQmodelParameters(ref parameters);
            return parameters;
        }

        /// <summary>The Q-model parameters as the QModelParams text "W=1.5;H=2;".</summary>
        public ProductAttribute QmodelParamsFromArrayToAttribute(Qdraw.CQmdParameter[] parameters)
        {
            var attribute = new ProductAttribute
            {
                AttributeID = (short)eaid.AttributeID.QmodelParams,
                AttributeName = CommonUtils.GetName(new { QModelParams = (short)eaid.AttributeID.QmodelParams }),
                Type = typeof(string)
            };
            attribute.SetValue<string>(string.Concat(parameters.Select(p => p.id + "=" + p.value + ";")));
            return attribute;
        }

        /// <summary>True when the Q-model parameters differ from the ones read from the database.</summary>
        public bool IsQmodelParamsChanged()
        {
            ProductAttribute qmodelParams;
            return TryGetAttribute(CommonUtils.GetName(new { QModelParams = (short)eaid.AttributeID.QmodelParams }), out qmodelParams)
                && qmodelParams.IsValueChanged;
        }

        /// <summary>The connection points of the product's Q-model from one id to another.</summary>
        public Qdraw.CQmdConnectionPoint[] GetConnectionPointsFromModel(int fromId, int toId)
        {
            Qdraw.C3dGeometry geometry = GetGeometry(GetQmodelName());
            Qdraw.CQmdConnectionPoint[] points = null;
            geometry?.getConnectionPoints(fromId, toId, ref points);
            return points;
        }

        public void HandleExcludeApplication(string exclude, bool append)
        {
            ProductAttribute current;
            if (append && TryGetAttribute(ExcludeApplicationAttributeName, out current) && !string.IsNullOrEmpty(current.GetValue<string>()))
            {
                exclude = current.GetValue<string>() + "," + exclude;
            }
            SetAttribute<string>(ExcludeApplicationAttributeName, exclude);
        }

        public bool Validate(bool validateChildren)
        {
            bool validationSucceeded = Validate();
            if (validateChildren && Variants != null)
            {
                foreach (Variant variant in Variants)
                {
                    validationSucceeded &= variant.Validate();
                }
            }
            return validationSucceeded;
        }


        public virtual void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
        }

        public virtual void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
        }

        public virtual void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            // The version is the day of the change, as QbaseController.UpdateVersionId writes it.
            ProductAttribute version;
            if (updateVersion && TryGetAttribute(nameof(e.ProductAttributeName.ProductVersion), out version))
            {
                version.SetValue<string>(DateTime.Today.ToString("yyyy-MM-dd"));
            }
        }

        /// <summary>
        /// Moves the values that a product holds for its variants down to the given variant.
        /// </summary>
        public virtual void MoveValuesToVariant(Variant variant)
        {
        }

        public virtual void AfterModelChanged()
        {
        }

        public virtual Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null) where T : Product, new()
        {
            if (selectedDatasets != null && selectedDatasets.Count > 0)
            {
                selectedAttributes = GetAttributes(GetSelectedAttributesKeys(selectedDatasets, null, null, null));
            }
            else if (selectedAttributes == null)
            {
                selectedAttributes = this.Attributes;
            }

            uint classID = cloneClassID ?? this.ClassID;
            T result = new T();
            new ProductFactory().GetProductTemplate(classID, result);

            foreach (KeyValuePair<string, ProductAttribute> attr in this.Attributes)
            {
                if (selectedAttributes.ContainsKey(attr.Key))
                {
                    result.Attributes[attr.Key] = CommonUtils.CloneObject(attr.Value);
                }
            }

            result.ID = this.ID;
            result.LocalizedDescriptions = this.LocalizedDescriptions;
            result.MarketAreaWebLinks = this.MarketAreaWebLinks;
            result.Parent = this.Parent;
            result.IsLodOnly = this.IsLodOnly;

            foreach (Variant variant in this.Variants)
            {
                Variant clone = variant.Clone<Variant>(null, classID, selectedDatasets, false);
                clone.Parent = result;
                result.Variants.Add(clone);
            }
            return result;
        }
    }
}
