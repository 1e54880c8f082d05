/*
 * A product variant element whose attributes are kept in sync with its parent Product. At most one
 * sibling carries a flag that pushes its Q-model parameters to the product. Before save and after
 * read, its Dimensions are converted to and from Q-model parameters. Electrical phase and
 * connection data live in a QpdElectConnDimData object: a connection ID is found by loading the
 * product's 3D geometry through QbaseController and scanning its ports. Clones are built from the
 * target class's template. Per-type mandatory-attribute lists and attribute-ID-to-element-name
 * maps are cached in statics built once under locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Utils;
using System.Xml.Linq;
using RenroTo.QbaseHandlers;
using RenroTo.Models.OverridedMagiQpd;
using Qdraw;

namespace RenroTo.Models
{


    /// <summary>
    /// Parent is expected to be a Product; several members cast it directly, so a variant with
    /// another parent type throws InvalidCastException there.
    /// </summary>
    public class Variant : BaseElement
    {
        /// <summary>
        /// The locks and the lazily built caches are static, so all Variant instances and subclass
        /// instances share one copy, filled on first access.
        /// </summary>
        private static readonly object MandatoryAttributesLock = new object();
        private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
        private static List<short> mandatoryAttributesForTheType = null;
        private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;
        private static readonly object AIDToElemNamesLock = new object();
        private static Dictionary<short, string> aidToElemNamesForTheType = null;

        public float DuctOrPipeSize { get; set; }
        /// <summary>
        /// Set to true only when a port with connection ID 701 is found; nothing shown here resets
        /// it to false.
        /// </summary>
        public bool HasElectricalConnection { get; set; }

        /// <summary>
        /// Backed by the byte attribute McrUpdateQParams; only the value 1 reads as true, so 0 and
        /// any other byte read as false.
        /// </summary>
        public bool IsUpdateQmodelParamsToProduct
        {
            get { return (Attributes["McrUpdateQParams"].GetValue<byte>() == 1); }
            // Assigning false does nothing. Assigning true marks this variant and writes 0 to
            // every sibling in the parent Product, so at most one variant is flagged afterwards.
            set {
                if (value) {
                    Attributes["McrUpdateQParams"].SetValue<byte>(1);
                    Product productParentObject = Parent as Product;
                    if (productParentObject != null) {
                        foreach(Variant variant in productParentObject.Variants) {
                            // Variants are matched by ID, so this instance is set to 1 even if the
                            // list holds a different object with the same ID.
                            if (variant.ID.Equals(ID)) {
                                variant.Attributes["McrUpdateQParams"].SetValue<byte>(1);
                            } else {
                                variant.Attributes["McrUpdateQParams"].SetValue<byte>(0);
                            }   
                        }
                    }
                }
            } 
        }

        /// <summary>
        /// Reads the phases field of the QpdElectConnDimData object stored in qpdElectConnDimData,
        /// returning NotSet when that value is missing or of another type.
        /// </summary>
        public ElectricalPhase Phase
        {
            get
            {
                QpdElectConnDimData attribute = Attributes["qpdElectConnDimData"].GetValue<object>() as QpdElectConnDimData;
                if (attribute != null)
                {
                    return (ElectricalPhase)attribute.phases;
                }
                return ElectricalPhase.NotSet;
            }
            // An existing data object is edited in place. Without one, assigning NotSet changes
            // nothing, while any other phase stores a new object and then fills its connection ID.
            set
            {
                QpdElectConnDimData attribute = Attributes["qpdElectConnDimData"].GetValue<object>() as QpdElectConnDimData;
                if (attribute != null)
                {
                    attribute.phases = (short)value;
                }
                else
                {
                    if (value != ElectricalPhase.NotSet)
                    {
                        attribute = new QpdElectConnDimData()
                        {
                            phases = (short)value
                        };
                        Attributes["qpdElectConnDimData"].SetValue<object>(attribute);
                        // Must run after SetValue, because the lookup finds the data object
                        // through the attribute and writes connId into it.
                        GetConnectionPortIdFromModelForQpdElectConnDimData();
                    }
                   
                }
            }
        }

        public Variant()
        {
            // Starts with an empty Dimensions list rather than null.
            Dimensions = new List<Dimension>();
        }

        #region BasicAttributes
        /// <summary>
        /// Builds a fresh list on each call. The base keys come first, then the Q-model keys and
        /// electrical cords. The USP type key is added only when this variant actually has that
        /// attribute.
        /// </summary>
        public override List<string> BasicAttributes
        {
            get
            {
                List<string> keys = new List<string>();
                base.BasicAttributes.ForEach(x => keys.Add(x));
                keys.Add("QModelParams");
                keys.Add(CommonUtils.GetName((short)ICEcatAttributes.ADName.qmdQModel));
                keys.Add(CommonUtils.GetName((short)ManufacturerDefinedAttributes.ADName.variant_electrical_cords));
                if (Attributes.ContainsKey(CommonUtils.GetName((short)ManufacturerDefinedAttributes.ADName.variant_USP_type)))
                {
                    keys.Add(CommonUtils.GetName((short)ManufacturerDefinedAttributes.ADName.variant_USP_type));
                }
                return keys;
            }
        }
        #endregion

        /// <summary>
        /// Takes the qpdElecConnPorts string from the parent Product and asks QbaseController to
        /// turn it into a geometry stream. That stream is loaded into C3dGeometry and its ports are
        /// read. A closed database or failed load is reported as a fatal error and returns early.
        /// Missing ports only raise a warning and leave the array null. An empty or absent string
        /// skips straight to the port scan, which then finds nothing.
        /// </summary>
        public void GetConnectionPortIdFromModelForQpdElectConnDimData()
        {
            ProductAttribute electConnPortsAttrib;
            ((Product)this.Parent).TryGetAttribute(CommonUtils.GetName((short)ManufacturerDefinedAttributes.ADName.qpdElecConnPorts), out electConnPortsAttrib);
            C3dGeometry c3dModel = new C3dGeometry();
            CQmdConnectionPort[] connectionPorts = null;

            string isCorruptQModelXML = electConnPortsAttrib != null ? electConnPortsAttrib.GetValue<string>() : null;
            if (!string.IsNullOrEmpty(isCorruptQModelXML))
            {
                QbaseController qbaseController = QbaseController.Current;
                if (qbaseController == null)
                {
                    ErrorHandler errorHandler = new ErrorHandler();
                    errorHandler.AddFatalError(new PException("Database is not open."));
                    return;
                }
                System.IO.MemoryStream memoryStream = null;
                qbaseController.Get3DGeometry(isCorruptQModelXML, ref memoryStream);
                 
                if (!c3dModel.setQModel(ref memoryStream))
                {
                    ErrorHandler errorHandler = new ErrorHandler();
                    errorHandler.AddFatalError(new PException("Setting Qmodel did not succeed"));
                    return;
                }
                if (!c3dModel.getConnectionPorts(ref connectionPorts))
                {
                    ErrorHandler errorHandler = new ErrorHandler();
                    errorHandler.AddWarning("Connection ports are not available");
                }
            }


            // connId stays 0 unless a port with ID 701 exists; the first match ends the scan, and
            // 0 skips the update below.
            if (connectionPorts != null && connectionPorts.Length > 0)
            {
                short connId = 0;
                foreach (CQmdConnectionPort port in connectionPorts)
                {
                    if (port.connectionId() == 701)
                    {
                        this.HasElectricalConnection = true;
                        connId = 701;
                        break;
                    }
                }
                ProductAttribute dimensionAttribute;
                // Only updates this variant's own qpdElectConnDimData attribute if the variant has
                // one: the object is edited in place when present, otherwise a new object holding
                // only connId is stored.
                if(connId >0  && TryGetAttribute(CommonUtils.GetName((short)ManufacturerDefinedAttributes.ADName.qpdElectConnDimData), out dimensionAttribute))
                {
                    QpdElectConnDimData qpdElectConnDimData = dimensionAttribute.GetValue<object>() as QpdElectConnDimData;
                    if (qpdElectConnDimData != null)
                    {
                        qpdElectConnDimData.connId = connId;
                    }
                    else
                    {
                        var newQpdElectConnDimData = new QpdElectConnDimData()
                        {
                            connId = connId
                        };
                        dimensionAttribute.SetValue<object>(newQpdElectConnDimData);
                    }

                }
               
            }
        }

        /// <summary>
        /// Nulls the value only when it currently holds a QpdElectConnDimData; afterwards Phase
        /// reads NotSet.
        /// </summary>
        public void ClearElectConnDimData()
        {
            QpdElectConnDimData attribute = Attributes["qpdElectConnDimData"].GetValue<object>() as QpdElectConnDimData;
            if (attribute != null)
            {
                Attributes["qpdElectConnDimData"].SetValue<object>(null);
            }
        }

        /// <summary>
        /// Empty hook that subclasses can override for their own setup.
        /// </summary>
        public virtual void ClassSpecificInitializationOfVariant()
        {
            
        }

        /// <summary>
        /// First rebuilds Dimensions from Q-model parameters. Then, for a product in S mode two
        /// with no flagged variant, only the first variant in the list claims the flag. It saves
        /// itself, hands its Dimensions list to the product, refreshes the product's parameters and
        /// exclusions, and saves the product. Example: three variants, none flagged; only
        /// Variants[0] acts, and the other two skip because their IDs differ.
        /// </summary>
        public virtual void VariantUpdateAfterRead()
        {
            UpdateDimensionsFromQmodelParams(true);
            Product productObject = Parent as Product;
            if (productObject != null && productObject.IsSModeTwo() && productObject.Variants != null && productObject.Variants.Count > 0)
            {

                bool anyVariantUpdatesProduct = false;
                foreach (Variant variant  in productObject.Variants)
                {
                    if(variant.IsUpdateQmodelParamsToProduct)
                    {
                        anyVariantUpdatesProduct = true;
                        break;
                    }
                }
                if (!anyVariantUpdatesProduct && ID.Equals(productObject.Variants[0].ID))
                {
                    // The flag is set in memory before the database check, so when no controller
                    // is open it stays set but is not saved.
                    IsUpdateQmodelParamsToProduct = true;
                    QbaseController qbaseController = QbaseController.Current;
                    if (qbaseController == null)
                    {
                        ErrorHandler errorHandler = new ErrorHandler();
                        errorHandler.AddFatalError(new PException("Database is not open."));
                        return;
                    }
                    qbaseController.SaveVariant(this, false);
                    // The product receives the same list object, not a copy.
                    productObject.Dimensions = Dimensions;
                    productObject.UpdateQmodelParamsFromDimensions();
                    productObject.HandleExcludeApplication("");
                    qbaseController.SaveProductWithoutUpdate(productObject, true);
                }
            }
        }

        /// <summary>
        /// Converts Dimensions into Q-model parameters, and when flagged does the same on the
        /// parent product. It then clears the dependency path attribute and strips trailing
        /// whitespace from the product code before saving.
        /// </summary>
        public virtual void VariantUpdateBeforeSave()
        {
            UpdateQmodelParamsFromDimensions();
            if (IsUpdateQmodelParamsToProduct)
            {
                Product parentProductObject = Parent as Product;
                if (parentProductObject != null)
                {
                    parentProductObject.Dimensions = Dimensions;
                    parentProductObject.UpdateQmodelParamsFromDimensions();
                }

            }
            ProductAttribute dependencyPath;
            TryGetAttribute(CommonUtils.GetName((short)ICEcatAttributes.ADName.qmdAttrDepPath), out dependencyPath);
            if (dependencyPath != null)
            {
                dependencyPath.SetValue<List<short>>(null);
            }
            ProductAttribute productCode;
            TryGetAttribute(CommonUtils.GetName((short)ICEcatAttributes.ADName.productCode), out productCode);
            if (productCode != null)
            {
                string code = productCode.GetValue<string>();
                code = code.TrimEnd();
                productCode.SetValue<string>(code);
            }


        }

        /// <summary>
        /// Attribute selection order is: selected datasets first, then the given dictionary, and
        /// finally all of this variant's attributes. The result starts from the template of
        /// cloneClassID, or this class, and only keys present on this variant can overwrite
        /// template values. Unselected keys keep their template values.
        /// </summary>
        public virtual Variant Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null, bool updateAfterRead = true) where T : Variant, new()
        {
            if (selectedDatasets != null && selectedDatasets.Count > 0)
            {
                selectedAttributes = GetAttributes(GetSelectedAttributesKeys(selectedDatasets, null, null, null));

            }
            else if (selectedAttributes == null)
            {
                selectedAttributes = this.Attributes;
            }

            VariantFactory varianFactory = new VariantFactory();
            uint classID = cloneClassID ?? this.ClassID;
            SerializableDictionary<string, ProductAttribute> templateAttributes = varianFactory.GetVariantTemplate(classID, (Product)this.Parent, null).Attributes;

            foreach (KeyValuePair<string, ProductAttribute> attr in this.Attributes)
            {
                string key = attr.Key;
                ProductAttribute value;
                // Keys containing ProductCodeALL are always carried over, even when not selected,
                // as a new productCode-typed attribute holding the same string.
                if (key.Contains("ProductCodeALL"))
                {
                    value = new ProductAttribute()
                    {
                        AttributeID = (short)ICEcatAttributes.ADName.productCode,
                        AttributeName = CommonUtils.GetName((short)ICEcatAttributes.ADName.productCode),
                    };
                    value.SetValue<string>((string)attr.Value.Value);
                }
                else if (selectedAttributes.ContainsKey(key))
                {
                    value = CommonUtils.CloneObject(attr.Value);
                }
                else
                {
                    continue;
                }
                templateAttributes[key] = value;
            }

            // The "N" GUID format yields 32 hex characters, and the first 30 become the new ID, so
            // clones never reuse the source ID.
            T result = new T()
            {
                Attributes = templateAttributes,
                ID = Guid.NewGuid().ToString("N").Substring(0, 30),
                ClassID = classID,
                LocalizedDescriptions = this.LocalizedDescriptions,
                MarketAreaWebLinks = this.MarketAreaWebLinks,
                Parent = this.Parent

            };
            // With updateAfterRead the clone runs VariantUpdateAfterRead, which can save it and
            // its product to the database.
            if (updateAfterRead)
            {
                result.VariantUpdateAfterRead();
            }


            return result;
        }

        /// <summary>
        /// Built once from the base list under a lock. If any ID appears twice, FindIndex and
        /// FindLastIndex differ for it and an exception is thrown. supplier_id and supplier_name
        /// are then removed; since duplicates were rejected, List.Remove takes out the only
        /// occurrence.
        /// </summary>
        protected override List<short> MandatoryAttributes
        {
            get
            {
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes);
                        mandatoryAttributesForTheType.AddRange(new short[]{
                                
                            });
                        if (mandatoryAttributesForTheType.Exists(item => mandatoryAttributesForTheType.FindIndex(pred => pred == item) != mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                        {
                            throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
                        }
                        ///Remove attributes which are only for Accessories
                        mandatoryAttributesForTheType.Remove((short)ICEcatAttributes.ADName.supplier_id);
                        mandatoryAttributesForTheType.Remove((short)ICEcatAttributes.ADName.supplier_name);
                    }
                }
                return mandatoryAttributesForTheType;
            }
        }

        /// <summary>
        /// Same once-only build and duplicate check as MandatoryAttributes, without any removals.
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
                        mandatoryAttributesWithSpecialValidationForTheType.AddRange(new short[]{
                                
                            });
                        if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item => mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item) != mandatoryAttributesWithSpecialValidationForTheType.FindLastIndex(pred => pred == item)))
                        {
                            throw new Exception("There is a duplicate in mandatoryAttributesWithSpecialValidationForTheType list!");
                        }
                    }
                }
                return mandatoryAttributesWithSpecialValidationForTheType;
            }
        }

        /// <summary>
        /// The inner lock re-enters the monitor already held. The field is assigned before
        /// InitAIDToElemNames runs, because that method fills the static field directly.
        /// </summary>
        protected override Dictionary<short, string> AIDToElemNames
        {
            get
            {
                lock (AIDToElemNamesLock)
                {
                    lock (AIDToElemNamesLock)
                    {
                        if (aidToElemNamesForTheType == null)
                        {
                            aidToElemNamesForTheType = new Dictionary<short, string>();
                            InitAIDToElemNames();
                        }
                    }
                }
                return aidToElemNamesForTheType;
            }
        }

        /// <summary>
        /// Copies the base map, then maps supplier_aid to manufacturer_product_id. Dictionary.Add
        /// throws ArgumentException if the base map already contains supplier_aid.
        /// </summary>
        private void InitAIDToElemNames()
        {
            foreach (KeyValuePair<short, string> item in base.AIDToElemNames)
            {
                aidToElemNamesForTheType.Add(item.Key, item.Value);
            }
            aidToElemNamesForTheType.Add((short)ICEcatAttributes.ADName.supplier_aid, "manufacturer_product_id");
        }

        /// <summary>
        /// Returns false at once for null XML or a missing parent; otherwise every step is ANDed
        /// into result, so one failure makes the whole fill false.
        /// </summary>
        public override bool Fill(XElement variantInfo)
        {
            if ((variantInfo == null) || (this.Parent == null))
            {
                return false;
            }

            Product product = (Product)this.Parent;

            bool result = base.Fill(variantInfo);

            // The non-short-circuit | always runs the class-name fill, falling back to the
            // product's class name and ID. Its failure only counts when ProductType is mandatory;
            // for example, with ProductType not mandatory the left side is true and result is
            // unchanged.
            result &= !MandatoryAttributes.Contains((short)PDSCAttributes.ADName.ProductType) | (FillClassName(variantInfo) || (product != null && SetClassNameAndID(product.ClassName, product.ClassID)));

            foreach (short aID in new short[] { })
            {
                // Each ID is read from the XML the same way and counts against result only when
                // mandatory; the array here is empty.
                result &= !MandatoryAttributes.Contains(aID) | SetAttribute(variantInfo, typeof(XElement), aID);
            }

            return result;
        }

        /// <summary>
        /// Delegates to the parent Product.
        /// </summary>
        internal override bool HasSupportedQmodel()
        {
            return (this.Parent as Product).HasSupportedQmodel();
        }

        /// <summary>
        /// Adds no checks of its own beyond the base validation.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate();
        }
    }

}
