/*
 * Extends the general ventilation product with class-specific reading, saving, creation and
 * validation steps. After a read, it checks whether the model's ducts 201 and 202 meet at a right
 * angle. In sizing modes 3, 4 and 5 it also rebuilds the shape lists from their stored arrays.
 * Before a save, it writes those lists back to arrays and copies the first variant's attribute set
 * and family id onto the product. Geometry comes either from a supplied memory stream or from a
 * model string attribute loaded through the database controller. The per-type attribute lists are
 * built once under locks and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenroTo.ExceptionHandling;
using RenroTo.Exceptions;
using RenroTo.Interfaces;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using Qdraw;
using MC4;
using RenroTo.GeometryModelling;

namespace RenroTo.Models.Products
{
    public class ComponentsProduct : GeneralVentilationProduct
    {
        /// <summary>
        /// Cached per-type mandatory list, shared by all instances; it stays null until
        /// MandatoryAttributes is first read, and the lock guards that first build.
        /// </summary>
        private static readonly object MandatoryAttributesLock = new object();
        private static List<short> mandatoryAttributesForTheType = null;

        /// <summary>
        /// Cached special-validation list, built once on first read under its own lock.
        /// </summary>
        private static readonly object MandatoryAttributesWithSpecialValidationLock = new object();
        private static List<short> mandatoryAttributesWithSpecialValidationForTheType = null;

        /// <summary>
        /// Cached per-type id-to-element-name map, filled once on first read under its lock.
        /// </summary>
        private static readonly object AIDToElemNamesLock = new object();
        private static Dictionary<short, string> aidToElemNamesForTheType = null;

        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            // The base read runs first, so what it sets up is in place before the angle check and
            // the shape lists are built.
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);

            // Passing a null stream makes the check load geometry through the controller from the
            // stored model string.
            IsAngle90BetweenConnectionPoints = IsDuctAngle90Degrees(qbaseController, null);

            if (IsSizingMode3Or4Or5())
            {
                if (IsSizingMode4())
                {
                    // Mode 4 builds the list from cylinders, and modes 3 and 5 build it from
                    // rectangles. The two checks are separate, so exactly one of them applies.
                    ShapeList = new List<Shape>(CylinderArrayToList());
                }
                if (IsSizingMode5() || IsSizingMode3())
                {
                    ShapeList = new List<Shape>(RectanglesArrayToList());
                }
                
                DistinctShapeList = DistinctRectanglesArrayToList();
                RectangleRangeList = RectangleRangeArrayToList();
                
                // If only the shape list was stored, every shape is treated as distinct. For
                // example, 3 stored rectangles with empty distinct and range arrays give a
                // distinct list holding those same 3 shapes.
                if (ShapeList?.Count > 0 && DistinctShapeList.Count == 0 && RectangleRangeList.Count == 0)
                {
                    ShapeList?.ForEach(x => DistinctShapeList.Add(x));
                }

            }
        }

        public override void AfterModelChanged()
        {
            ProductAttribute qmElbowModelAttribute = null;
            TryGetAttribute(eaid.eaidQmElbowDrawingModelString_ST_, out qmElbowModelAttribute);
            string qmElbowModelString = qmElbowModelAttribute?.GetValue<string>();

            ProductAttribute qmModelAttribute = null;
            TryGetAttribute(eaid.eaidQmDrawingModelString_ST_, out qmModelAttribute);
            string qmModelString = qmModelAttribute?.GetValue<string>();

            // Keeps the drawing model string in the elbow attribute only. If the elbow string is
            // set, any plain string is cleared. If it is not set, the plain string is moved there.
            // For example, elbow empty and plain "X" give elbow "X" and plain empty.
            if (!CommonUtils.IsNullOrEmpty(qmElbowModelString))
            {
                if (!CommonUtils.IsNullOrEmpty(qmModelString))
                {
                    qmModelAttribute.Clear();
                }
            }
            else
            {
                if (!CommonUtils.IsNullOrEmpty(qmModelString))
                {
                    qmElbowModelAttribute.SetValue(qmModelString);
                    qmModelAttribute.Clear();
                }
            }

            // Edit mode is turned on only around the exclusion update and turned off again
            // afterwards; the empty argument selects the class default list.
            IsEditEnabled = true;
            HandleExcludeApplication("");
            IsEditEnabled = false;

            base.AfterModelChanged();
        }

        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            // Outside sizing mode 2, the default attribute set is copied from the first variant,
            // and so is the family id when that variant has one; with no variants nothing is
            // copied.
            if (IsNotSModeTwo())
            {
                if (Variants.Count > 0)
                {
                    this.Attributes[eaid.eaidDefaultMagiQAttributeSet_RE_.GetMCName()] = this.Variants[0].Attributes[eaid.eaidDefaultMagiQAttributeSet_RE_.GetMCName()];
                    if (this.Variants[0].TryGetAttribute(eaid.eaidFamilyId_ST_, out ProductAttribute fID))
                    {
                        this.Attributes[eaid.eaidFamilyId_ST_.GetMCName()] = fID;
                    }
                }
            }
            
            // Writes the edited lists back into their stored arrays before the base save,
            // mirroring how ProductUpdateAfterRead rebuilt them.
            if (IsSizingMode3Or4Or5())
            {
                ShapeListToArray();
                DistinctShapeListToArray();
                RectangleRangeListToArray();
            }
            
            base.ProductUpdateBeforeSave(updateVersion);
        }

        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            // Runs for products not created from a template, and for sizing mode 3 even when they
            // were. A right-angle model forces sizing mode 2; otherwise the mode comes from
            // GetSizingModeFromGeometry.
            if (!isCreatedByTemplate || IsSizingMode3())
            {
                IsAngle90BetweenConnectionPoints = IsDuctAngle90Degrees(qbaseController, null);

                ProductAttribute attr = new ProductAttribute();

                if (IsAngle90BetweenConnectionPoints)
                {
                    attr.SetValue<short>(2);
                }
                else
                {
                    attr.SetValue(GetSizingModeFromGeometry());
                }

                SetAttribute<short>(eaid.eaidSizingMode_LOV_.GetMCName(), attr);
            }
        }

        /// <summary>Determines if the product is a duct bend with a 90 degree angle between its connection ports (201 and 202)</summary>
        /// <param name="qbaseController">Database controller class that handles the access to the database. Not used if memory stream is not null</param>
        /// <param name="memoryStream">MemoryStream containing geometry of the product. If null, database controller is used for retrieving the data, otherwise this variable is used</param>
        /// <returns>True if the angle is 90 degrees, false otherwise</returns>
        public bool IsDuctAngle90Degrees(QbaseController qbaseController, MemoryStream memoryStream)
        {
            // Only the CHUMIDIFIERS class is checked; every other class returns false without
            // loading any geometry.
            if (ClassID != cid.CHUMIDIFIERS)
            {
                return false;
            }

            CQmdConnectionPoint[] connectionPointArray = GetDuctConnectionPointsFromModel(qbaseController, memoryStream);
            // A missing result or fewer than two connection points counts as not a right angle.
            if (connectionPointArray == null || connectionPointArray.Length < 2)
            {
                return false;
            }

            return CommonUtils.GetPortOrientation(connectionPointArray[0], connectionPointArray[1]) == ConnectionPortOrientation.RightAngle;
        }

        public override void HandleExcludeApplication(string exclude = "")
        {
            // An empty argument picks a default list: LOD-only products get one, sizing modes 3 to
            // 5 another, and all others a third. A non-empty argument is passed through unchanged.
            if (exclude.Equals(string.Empty))
            {
                if (IsLodOnly)
                {
                    base.HandleExcludeApplication("MC182,MRV182");
                }
                else
                {
                    if (IsSizingMode3Or4Or5())
                    {
                        base.HandleExcludeApplication("MC161,MRV151");
                    }
                    else
                    {
                        base.HandleExcludeApplication("MC151,MRV151");
                    }
                }
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        /// <summary>
        /// Loads the model into a C3dGeometry and reads the connection points for ports 201 and
        /// 202. Without a stream, the model string comes from the model string attribute, or from
        /// the elbow attribute when the first is empty, and the controller fills the stream.
        /// Problems go to a new ErrorHandler and the method carries on, so callers check for null
        /// or fewer than two points.
        /// </summary>
        public CQmdConnectionPoint[] GetDuctConnectionPointsFromModel(QbaseController qbaseController, MemoryStream memoryStream)
        {
            ComponentsProduct product = this;
            C3dGeometry model = new C3dGeometry();
            CQmdConnectionPoint[] connectionPointArray = null;

            if (memoryStream == null)
            {
                if (qbaseController == null)
                {
                    ErrorHandler errorHandler = new ErrorHandler();
                    errorHandler.AddFatalError(new PException("Database is not open."));
                }
                else
                {
                    product.TryGetAttribute(eaid.eaidQmModelString_ST_.GetMCName(), out ProductAttribute qModelAttribute);
                    string qModelStr = qModelAttribute.GetValue<string>();
                    // Falls back to the elbow model string only when the first value is exactly
                    // empty.
                    if (qModelStr == string.Empty)
                    {
                        TryGetAttribute(eaid.eaidQmElbowModelString_ST_.GetMCName(), out qModelAttribute);
                        qModelStr = qModelAttribute.GetValue<string>();
                    }
                    // The controller is asked for geometry only when a model string was found;
                    // otherwise the stream stays null when it reaches setQModel.
                    if (!string.IsNullOrEmpty(qModelStr))
                        qbaseController.Get3DGeometry(qModelStr, ref memoryStream);
                }
            }
            if (!model.setQModel(ref memoryStream))
            {
                ErrorHandler errorHandler = new ErrorHandler();
                errorHandler.AddFatalError(new PException("Setting Qmodel did not succeed"));
            }
            if (!model.getConnectionPoints(201, 202, ref connectionPointArray))
            {
                ErrorHandler errorHandler = new ErrorHandler();
                errorHandler.AddWarning("Connection ports are not available");
            }

            return connectionPointArray;
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            // Always clones as ComponentsProduct, whatever T or cloneClassID is.
            return base.Clone<ComponentsProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }
        
        protected override List<short> MandatoryAttributes
        {
            get
            {
                lock (MandatoryAttributesLock)
                {
                    if (mandatoryAttributesForTheType == null)
                    {
                        // Starts from a copy of the base list; the empty AddRange adds no
                        // class-specific entries.
                        mandatoryAttributesForTheType = new List<short>(base.MandatoryAttributes);
                        mandatoryAttributesForTheType.AddRange(new short[] { });
                        
                        // An item is a duplicate when its first and last index differ. For
                        // example, [5, 7, 5] gives indexes 0 and 2 for 5, so the getter throws.
                        if (mandatoryAttributesForTheType.Exists(item => mandatoryAttributesForTheType.FindIndex(pred => pred == item) !=
                                                                         mandatoryAttributesForTheType.FindLastIndex(pred => pred == item)))
                        {
                            throw new Exception("There is a duplicate in mandatoryAttributesForTheType list!");
                        }
                        //Because SizingMode is not mandatory for components
                        mandatoryAttributesForTheType.Remove(eaid.eaidSizingMode_LOV_);
                    }
                }
                // Returns the shared cached instance, not a copy, so every caller sees the same
                // list.
                return mandatoryAttributesForTheType;
            }
        }

        protected override List<short> MandatoryAttributesWithSpecialValidation
        {
            get
            {
                lock (MandatoryAttributesWithSpecialValidationLock)
                {
                    if (mandatoryAttributesWithSpecialValidationForTheType == null)
                    {
                        // Same build-once pattern as MandatoryAttributes: a copy of the base list,
                        // no additions, and a duplicate check, but nothing is removed.
                        mandatoryAttributesWithSpecialValidationForTheType = new List<short>(base.MandatoryAttributesWithSpecialValidation);
                        mandatoryAttributesWithSpecialValidationForTheType.AddRange(new short[]
                        {

                        });

                        if (mandatoryAttributesWithSpecialValidationForTheType.Exists(item => mandatoryAttributesWithSpecialValidationForTheType.FindIndex(pred => pred == item) !=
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
                        // The dictionary must be assigned before InitAIDToElemNames runs, because
                        // that method writes straight into the static field.
                        aidToElemNamesForTheType = new Dictionary<short, string>();
                        InitAIDToElemNames();
                    }
                }
                return aidToElemNamesForTheType;
            }
        }

        private void InitAIDToElemNames()
        {
            // Copies the base map entry by entry with no additions; Add would throw on a repeated
            // key, and the base dictionary cannot hold one.
            foreach (KeyValuePair<short, string> kvPair in base.AIDToElemNames)
            {
                aidToElemNamesForTheType.Add(kvPair.Key, kvPair.Value);
            }

        }

        public override bool Fill(System.Xml.Linq.XElement productInfo)
        {
            // Null input fails before the base fill is attempted.
            if (productInfo == null) return false;

            bool success = base.Fill(productInfo);

            // Sizing mode is set to 2 only when that attribute key exists.
            SetValueForAttributeIfKeyExist(eaid.eaidSizingMode_LOV_.GetMCName(), 2);

            foreach (short i in new short[] { })
            {
                // A non-mandatory id always counts as success, while a mandatory one must be set
                // from the XML. With this empty array the result stays the base fill result.
                success &= !MandatoryAttributes.Contains(i) || SetAttribute(productInfo, typeof(System.Xml.Linq.XElement), i);
            }

            return success;
        }

        public override bool Validate()
        {
            // No checks beyond the base validation.
            if (!base.Validate())
                return false;

            return true;
        }
    }
}
