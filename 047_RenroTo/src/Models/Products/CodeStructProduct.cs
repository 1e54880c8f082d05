/*
 * Keeps a product's size grid in editable lists and moves it to and from stored attributes:
 * rectangles, circle diameters, distinct rectangles and rectangle ranges. Callers load ShapeList,
 * DistinctShapeList or RectangleRangeList with the ArrayToList readers, edit the list, and then
 * call the matching ListToArray writer. The writer sorts the list in place when no entry is blank,
 * leaves out entries holding -999 and stores the rest. The sizing mode picks the shape: mode 4
 * uses cylinders, modes 3 and 5 use rectangles, and GetSizingModeFromGeometry derives 4 or 5 from
 * the 3D model. The save and exclusion hooks check the marking code against the series and keep
 * products that have a marking code from being excluded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Utils;
using RenroTo.QbaseHandlers;

using Qdraw;

namespace RenroTo.Models.Products
{
    public class CodeStructProduct : Product
    {
        #region For ShapeList

        /// <summary>
        /// Working copy of the main size grid. Its elements must all be Rectangles or all Cylinder
        /// to match the sizing mode, because the writers and getters cast every element.
        /// </summary>
        public List<Shape> ShapeList { get; set; }

        #endregion

        #region For DistinctShapesList

        /// <summary>
        /// Working copy of the distinct-size grid. DistinctShapeListToArray sorts it and, for
        /// rectangles, stores it in the distinct rectangles attribute.
        /// </summary>
        public List<Shape> DistinctShapeList { get; set; }

        #endregion

        #region For RectangleRangeList

        /// <summary>
        /// Working copy of the rectangle ranges; when it is null, RectangleRangeListToArray stores
        /// an empty array.
        /// </summary>
        public List<RectangleRange> RectangleRangeList { get; set; }

        #endregion

        #region Overridden Properties

        /// <summary>
        /// Returns a list of values of sizes that the current product can take.
        /// </summary>
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                // A new dictionary is built on every read, so adding the connection-size entry
                // leaves the base result unchanged; the list values are the same objects the base
                // returned. Dictionary.Add throws if the base already holds a ConnectionSizes key.
                var availableDatasets = new Dictionary<Dataset, List<string>>();
                CommonUtils.ForEach(base.AvailableDatasets, x => availableDatasets.Add(x.Key, x.Value));

                // Radiator, air terminal device, climate beam and pipe series products get no
                // ConnectionSizes entry; every other product of this class gets one.
                if (!(this is RadiatorsProduct)
                    && !(this is AirTerminalDevicesProduct)
                    && !(this is ClimateBeamsProduct)
                    && !(this is PipeSeriesAndFittingsProduct))
                {
                    availableDatasets.Add(Dataset.ConnectionSizes, this.ConnectionSizeAttributes);
                }

                return availableDatasets;
            }
        }

        /// <summary>
        /// Returns a list of attribute ids that are basic attributes (size dependent attributes).
        /// </summary>
        public override List<string> BasicAttributes
        {
            get 
            {
                // Returns a fresh list with the same ids as the base, so a caller can add or
                // remove entries without touching the base list.
                var keys = new List<string>();

                base.BasicAttributes.ForEach(x => keys.Add(x));

                return keys;
            }
        }

        #endregion

        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            ProductAttribute productAttribute;
            // Before saving, the marking code is cleared only when both it and the series are
            // non-empty and differ. Example: series X with marking code Y clears the code, while
            // marking code X or a blank code is kept. The base save step runs afterwards in every
            // case.
            this.TryGetAttribute(CommonUtils.GetName(new { McrCatSeries = (short)1569 }), out productAttribute);

            if (productAttribute != null)
            {
                string serie = productAttribute.GetValue<string>();

                if (serie != null && !serie.Equals(string.Empty))
                {
                    ProductAttribute markingCodeAttribute;
                    this.TryGetAttribute(CommonUtils.GetName(new { MarkingCode = (short)1511 }), out markingCodeAttribute);

                    if (markingCodeAttribute != null)
                    {
                        string markingCode = markingCodeAttribute.GetValue<string>();

                        if (markingCode != null && !markingCode.Equals(string.Empty) && !markingCode.Equals(serie))
                        {
                            markingCodeAttribute.Clear();
                        }
                    }
                }
            }

            base.ProductUpdateBeforeSave(updateVersion);
        }

        #region Exclude Application

        /// <summary>
        /// Handles exclude application property setter. 
        /// Marking code defined products in air terminal device should not be excluded from other applications 
        /// even in the case of non-desirable sizing mode.
        /// </summary>
        /// <param name="exclude"></param>
        public override void HandleExcludeApplication(string exclude = "")
        {
            ProductAttribute markingCodeAttribute;
            // In sizing modes 3, 4 and 5, a product whose marking code holds text skips the base
            // exclusion entirely. A blank or null code, any other mode, or a missing attribute
            // falls through to the base call with the same argument.
            this.TryGetAttribute(CommonUtils.GetName(new { MarkingCode = (short)1511 }), out markingCodeAttribute);

            // If Marking code is set by user, it should not be excluded from other applications
            if (markingCodeAttribute != null && this.IsSizingMode3Or4Or5())
            {
                if (markingCodeAttribute.GetValue<string>() == null || markingCodeAttribute.GetValue<string>().Equals(string.Empty))
                {
                    base.HandleExcludeApplication(exclude);
                }
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        #endregion


        #region Converting Shape Arrays To Lists

        /// <summary>
        /// Converts the array that stored in the rectangles attribute, into a list of rectangles.
        /// </summary>
        /// <returns>Returns a list of rectangles.</returns>
        public List<Shape> RectanglesArrayToList()
        {
            ProductAttribute rectanglesAttribute;
            // Each stored element must be a CRectangles, or the foreach cast throws. A missing
            // attribute or a null value yields an empty list. New entries get 0 as the third
            // constructor argument, where the distinct reader passes -999.
            this.TryGetAttribute(CommonUtils.GetName(new { SizesRectangles = (short)1611 }), out rectanglesAttribute);
            var shapeList = new List<Shape>();

            if (rectanglesAttribute != null && rectanglesAttribute.GetValue<object[]>() != null)
            {
                foreach (CRectangles item in rectanglesAttribute.GetValue<object[]>())
                {
                    var rectangle = new Rectangles(item.Width, item.Height, 0);
                    shapeList.Add(rectangle);
                }
            }
            
            return shapeList;
        }

        /// <summary>
        /// Converts the array that stored in the circle diameters attribute, into a list of cylinders.
        /// </summary>
        /// <returns>Returns a list of cylinders.</returns>
        public List<Cylinder> CylinderArrayToList()
        {
            ProductAttribute cylindersAttribute;
            // Each stored short diameter becomes one Cylinder, in the same order; a missing
            // attribute or a null list gives an empty result.
            this.TryGetAttribute(CommonUtils.GetName(new { SizesCircleDiameters = (short)1102 }), out cylindersAttribute);
            var cylinderList = new List<Cylinder>();

            if (cylindersAttribute != null && cylindersAttribute.GetValue<List<short>>() != null)
            {
                foreach (short item in cylindersAttribute.GetValue<List<short>>())
                {
                    var cylinder = new Cylinder(item);
                    cylinderList.Add(cylinder);
                }
            }

            return cylinderList;
        }

        /// <summary>
        /// Converts current shape list into the array that is going to be stored it touchstone.
        /// </summary>
        public void ShapeListToArray()
        {
            // For Mode 4
            if (this.IsSizingMode4())
            {
                // The mode checks are independent, so a mode other than 3, 4 or 5 writes nothing.
                CylinderListToArray();
            }

            // For Mode 5 and 3
            if (this.IsSizingMode5() || this.IsSizingMode3())
            {
                RectanglesListToArray();
            }
        }

        /// <summary>
        /// Converts the rectangle list into the rectangles array to be stored. Grid is configured with ascending order.
        /// </summary>
        public void RectanglesListToArray() 
        {
            // When ShapeList is null, an empty array is still stored, which replaces any saved
            // rectangles.
            var rectanglesArray = new List<CRectangles>();
            ProductAttribute rectanglesAttribute;

            if (this.ShapeList != null)
            {
                // Validating rectangle grid (All fields should be either ("", "") or (x, y)
                bool canSave = true;

                // Every element is cast to Rectangles here, so the list must hold only rectangles.
                // A single blank width or height turns off sorting but does not stop the write.
                foreach (Rectangles rectangle in this.ShapeList)
                {
                    if (rectangle.Width.Equals(string.Empty) || rectangle.Height.Equals(string.Empty))
                    {
                        canSave = false;
                    }
                }

                if (canSave)
                {
                    var resultingRectangleList = new List<Rectangles>();
                    // Entries are sorted by height and then by width, ascending, and copied back
                    // into ShapeList so it keeps the saved order. Example: width x height 200x100,
                    // 100x100 and 50x300 become 100x100, 200x100 and 50x300.
                    resultingRectangleList.AddRange(this.ShapeList.Cast<Rectangles>().ToList().OrderBy(x => x.HeightAsLong).ThenBy(x => x.WidthAsLong));

                    this.ShapeList.Clear();
                    this.ShapeList.AddRange(resultingRectangleList);
                }

                var tempRectanglesList = new List<Rectangles>();

                // Entries with -999 as width or height are left out of the stored array but stay
                // in ShapeList.
                foreach (Rectangles rectangle in this.ShapeList)
                {
                    if (rectangle.WidthAsLong != -999 && rectangle.HeightAsLong != -999)
                    {
                        tempRectanglesList.Add(rectangle);
                    }
                }

                foreach (Rectangles item in tempRectanglesList)
                {
                    // Each size is narrowed from long to short, so it must fit the short range.
                    var rectangle = new CRectangles()
                    {
                        Width = (short)item.WidthAsLong,
                        Height = (short)item.HeightAsLong
                    };

                    rectanglesArray.Add(rectangle); 
                }
            }

            if (this.TryGetAttribute(CommonUtils.GetName(new { SizesRectangles = (short)1611 }), out rectanglesAttribute))
            {
                // The array is stored only when the attribute is found; otherwise it is discarded.
                rectanglesAttribute.SetValue<object[]>(rectanglesArray.ToArray());
            }
        }

        /// <summary>
        /// Converts the cylinder list into the circle diameters array to be stored. Grid is configured with ascending order.
        /// </summary>
        void CylinderListToArray()
        {
            // Follows the same steps as the rectangle writer, applied to diameters. Unlike
            // rectangles, the attribute receives a List<short> rather than an object array, which
            // matches what CylinderArrayToList reads back.
            var cylindersArray = new List<short>();
            ProductAttribute cylindersAttribute;

            if (this.ShapeList != null)
            {
                // Validating cylinder grid (All fields should be either ("") or (x))
                bool canSave = true;

                foreach (Cylinder cylinder in this.ShapeList)
                {
                    if (cylinder.Diameter.Equals(string.Empty))
                    {
                        canSave = false;
                    }
                }

                if (canSave)
                {
                    var resultingCylinderList = new List<Cylinder>();
                    // Example: diameters 160, 100 and 125 are stored as 100, 125 and 160.
                    resultingCylinderList.AddRange(this.ShapeList.Cast<Cylinder>().ToList().OrderBy(x => x.DiameterAsLong));

                    this.ShapeList.Clear();
                    this.ShapeList.AddRange(resultingCylinderList);
                }

                var tempCylindersList = new List<Cylinder>();

                foreach (Cylinder cylinder in this.ShapeList)
                {
                    if (cylinder.DiameterAsLong != -999)
                    {
                        tempCylindersList.Add(cylinder);
                    }
                }
                
                foreach (Cylinder item in tempCylindersList)
                {
                    short diameter = (short)item.DiameterAsLong;
                    cylindersArray.Add(diameter);
                }
            }

            if (this.TryGetAttribute(CommonUtils.GetName(new { SizesCircleDiameters = (short)1102 }), out cylindersAttribute))
            {
                cylindersAttribute.SetValue(cylindersArray);
            }
        }

        #endregion

        #region Distinct Shapes

        /// <summary>
        /// Converts the array that stored in the distinct rectangles attribute, into a list of rectangles.
        /// </summary>
        /// <returns>Returns a list of rectangles.</returns>
        public List<Shape> DistinctRectanglesArrayToList()
        {
            ProductAttribute rectanglesAttribute;
            // Distinct rectangles come from their own attribute as CMcrRectangles, and each gets
            // -999 as the third constructor argument.
            this.TryGetAttribute(CommonUtils.GetName(new { McrDistinctSizesRectangles = (short)6611 }), out rectanglesAttribute);
            var shapeList = new List<Shape>();

            if (rectanglesAttribute != null && rectanglesAttribute.GetValue<object[]>() != null)
            {
                foreach (CMcrRectangles item in rectanglesAttribute.GetValue<object[]>())
                {
                    var rectangle = new Rectangles(item.Width, item.Height, -999);
                    shapeList.Add(rectangle);
                }
            }

            return shapeList;
        }

        /// <summary>
        /// Converts current distinct shape list into the array that is going to be stored it touchstone.
        /// </summary>
        public void DistinctShapeListToArray()
        {
            // For Mode 4
            if (this.IsSizingMode4())
            {
                // Mode 4 returns right after the cylinder step, so the mode 3 or 5 check never
                // runs for it.
                DistinctCylinderListToArray();
                return;
            }

            // For Mode 5 and 3
            if (this.IsSizingMode5() || this.IsSizingMode3())
            {
                DistinctRectanglesListToArray();
            }
        }

        /// <summary>
        /// Sorts the distinct cylinder list in ascending order of diameter.
        /// </summary>
        void DistinctCylinderListToArray()
        {
            // Only reorders DistinctShapeList in place by diameter; no attribute is written here.
            if (this.ShapeList != null)
            {
                // Validating cylinder grid (All fields should be either ("") or (x))
                bool canSave = true;

                foreach (Cylinder cylinder in this.DistinctShapeList)
                {
                    if (cylinder.Diameter.Equals(string.Empty))
                    {
                        canSave = false;
                    }
                }

                if (canSave)
                {
                    var resultingCylinderList = new List<Cylinder>();
                    var tempCylinderList = new List<Cylinder>();

                    // Each element is cast to Cylinder, which throws if the list holds rectangles.
                    this.DistinctShapeList.ForEach(x => tempCylinderList.Add((Cylinder)x));
                    resultingCylinderList.AddRange(tempCylinderList.OrderBy(x => x.DiameterAsLong));

                    this.DistinctShapeList.Clear();
                    this.DistinctShapeList.AddRange(resultingCylinderList);
                }
            }
        }

        /// <summary>
        /// Converts the distinct rectangle list into the distinct rectangles array to be stored. Grid is configured with ascending order.
        /// </summary>
        void DistinctRectanglesListToArray()
        {
            // Works like RectanglesListToArray but on DistinctShapeList, building CMcrRectangles
            // for the distinct rectangles attribute.
            var rectanglesArray = new List<CMcrRectangles>();
            ProductAttribute rectanglesAttribute;

            if (this.ShapeList != null)
            {
                // Validating rectangle grid (All fields should be either ("", "") or (x, y)
                bool canSave = true;

                foreach (Rectangles rectangle in this.DistinctShapeList)
                {
                    if (rectangle.Width.Equals(string.Empty) || rectangle.Height.Equals(string.Empty))
                    {
                        canSave = false;
                    }
                }

                if (canSave)
                {
                    var resultingRectangleList = new List<Rectangles>();
                    var tempRectangleList = new List<Rectangles>();

                    this.DistinctShapeList.ForEach(x => tempRectangleList.Add((Rectangles)x));
                    // Uses the same ascending height-then-width order as the main grid.
                    resultingRectangleList.AddRange(tempRectangleList.OrderBy(x => x.HeightAsLong).ThenBy(x => x.WidthAsLong).ToList());

                    this.DistinctShapeList.Clear();
                    this.DistinctShapeList.AddRange(resultingRectangleList);
                }

                var tempRectanglesList = new List<Rectangles>();

                foreach (Rectangles rectangle in this.DistinctShapeList)
                {
                    if (rectangle.WidthAsLong != -999 && rectangle.HeightAsLong != -999)
                    {
                        tempRectanglesList.Add(rectangle);
                    }
                }

                foreach (Rectangles item in tempRectanglesList)
                {
                    var rectangle = new CMcrRectangles()
                    {
                        Width = (short)item.WidthAsLong,
                        Height = (short)item.HeightAsLong
                    };

                    rectanglesArray.Add(rectangle);
                }
            }

            if (this.TryGetAttribute(CommonUtils.GetName(new { McrDistinctSizesRectangles = (short)6611 }), out rectanglesAttribute))
            {
                rectanglesAttribute.SetValue<object[]>(rectanglesArray.ToArray());
            }
        }

        #endregion

        #region Rectangle Range

        /// <summary>
        /// Converts the array that stored in the rectangle range attribute, into a list of rectangle ranges.
        /// </summary>
        /// <returns>Returns a list of rectangle ranges.</returns>
        public List<RectangleRange> RectangleRangeArrayToList()
        {
            var rectangleRangeList = new List<RectangleRange>();
            
            // Mode 3 reads CRectangleRange items from SizesRectRanges; every other mode reads
            // CMcrRectangleRange items from McrSizesRectRanges. Both map the six fields in the
            // order min width, max width, width step, min height, max height and height step. A
            // missing or null attribute leaves the list empty.
            if (this.IsSizingMode3())
            {
                ProductAttribute rectangleRangeAttribute;
                this.TryGetAttribute(CommonUtils.GetName(new { SizesRectRanges = (short)1610 }), out rectangleRangeAttribute);

                if (rectangleRangeAttribute != null && rectangleRangeAttribute.GetValue<object[]>() != null)
                {
                    foreach (CRectangleRange item in rectangleRangeAttribute.GetValue<object[]>())
                    {
                        var rectangle = new RectangleRange(item.MinWidth, item.MaxWidth, item.WidthStep, item.MinHeight, item.MaxHeight, item.HeightStep);
                        rectangleRangeList.Add(rectangle);
                    }
                }
            }
            else
            {
                ProductAttribute rectangleRangeAttribute;
                this.TryGetAttribute(CommonUtils.GetName(new { McrSizesRectRanges = (short)6610 }), out rectangleRangeAttribute);

                if (rectangleRangeAttribute != null && rectangleRangeAttribute.GetValue<object[]>() != null)
                {
                    foreach (CMcrRectangleRange item in rectangleRangeAttribute.GetValue<object[]>())
                    {
                        var rectangle = new RectangleRange(item.MinWidth, item.MaxWidth, item.WidthStep, item.MinHeight, item.MaxHeight, item.HeightStep);
                        rectangleRangeList.Add(rectangle);
                    }
                }
            }

            return rectangleRangeList;
        }

        /// <summary>
        /// Converts the rectangle range list into the rectangle ranges array to be stored.
        /// </summary>
        public void RectangleRangeListToArray()
        {
            // Always writes CMcrRectangleRange items to McrSizesRectRanges, whatever the sizing
            // mode. A null RectangleRangeList stores an empty array.
            var rectangleRangesArray = new List<CMcrRectangleRange>();
            ProductAttribute rectangleRangeAttribute;

            if (this.RectangleRangeList != null)
            {
                var tempRectangleRangeList = new List<RectangleRange>();

                foreach (RectangleRange rectangle in this.RectangleRangeList)
                {
                    // Only the width bounds are checked for -999; a height of -999 is copied
                    // through unchanged.
                    if (rectangle.MinWidthAsLong != -999 && rectangle.MaxWidthAsLong != -999)
                    {
                        tempRectangleRangeList.Add(rectangle);
                    }
                }

                foreach (RectangleRange item in tempRectangleRangeList)
                {
                    var rectangle = new CMcrRectangleRange()
                    {
                        MinWidth = (short)item.MinWidthAsLong,
                        MaxWidth = (short)item.MaxWidthAsLong,
                        WidthStep = (short)item.WidthStepAsLong,
                        MinHeight = (short)item.MinHeightAsLong,
                        MaxHeight = (short)item.MaxHeightAsLong,
                        HeightStep = (short)item.HeightStepAsLong
                    };

                    rectangleRangesArray.Add(rectangle);
                }
            }

            if (this.TryGetAttribute(CommonUtils.GetName(new { McrSizesRectRanges = (short)6610 }), out rectangleRangeAttribute))
            {
                rectangleRangeAttribute.SetValue<object[]>(rectangleRangesArray.ToArray());
            }
        }

        #endregion


        /// <summary>
        /// Returns a list of rectangles in shape list of the product.
        /// </summary>
        public List<Rectangles> GetRectangleList()
        {
            // Throws ArgumentNullException when ShapeList is null, and throws InvalidCastException
            // during ToList if any element is not Rectangles.
            return this.ShapeList.Cast<Rectangles>().ToList();
        }

        /// <summary>
        /// Returns a list of cylinders in shape list of the product.
        /// </summary>
        public List<Cylinder> GetCylinderList()
        {
            // Behaves like GetRectangleList, for Cylinder elements.
            return this.ShapeList.Cast<Cylinder>().ToList();
        }
        
        /// <summary>
        /// Returns 4 when the product's 3D model has a parameter whose id is "D", and 5 otherwise.
        /// Example: parameters A and D give 4, while A alone gives 5. 5 is also returned, with a
        /// warning, when no geometry id is found.
        /// </summary>
        public short GetSizingModeFromGeometry()
        {
            ProductAttribute geometryAttribute;
            if (this.TryGetAttribute(CommonUtils.GetName(new { QdrawGeometry = (short)1549 }), out geometryAttribute))
            {
                var geometry = new C3dGeometry();

                // Get from QdrawGeometry
                var idGeometry = geometryAttribute.GetValue<string>(); 

                // Get from SymbolGeometry
                if (idGeometry == string.Empty)
                {
                    // An empty QdrawGeometry id falls back to the GeometrySymbol attribute. A null
                    // id does not fall back, so it goes straight to the warning and returns 5.
                    this.TryGetAttribute(CommonUtils.GetName(new { GeometrySymbol = (short)1525 }), out geometryAttribute);
                    idGeometry = geometryAttribute.GetValue<string>();
                }

                if (!string.IsNullOrEmpty(idGeometry))
                {
                    var controller = QbaseController.Current;
                    MemoryStream stream = null;
                    // The controller fills the stream from the geometry id. If setQModel fails, a
                    // fatal error is recorded, but the method still goes on to read the
                    // parameters.
                    controller.Get3DGeometry(idGeometry, ref stream);

                    if (!geometry.setQModel(ref stream))
                    {
                        var e = new ErrorHandler();
                        e.AddFatalError(new PException("Setting Qmodel did not succeed"));
                    }

                    CQmdParameter[] qmodelParameterCollection = null;
                    geometry.getQmodelParameters(ref qmodelParameterCollection);

                    if (qmodelParameterCollection.Any(x => x.id.Equals("D")))
                    {
                        return 4;
                    }
                    else
                    {
                        return 5;
                    }
                }
            }

            var errorHandler = new ErrorHandler();
            // Reached when the QdrawGeometry attribute is missing or no usable id was found.
            errorHandler.AddWarning("Failed to determine sizing mode. Using default 5");
            return 5;
        }
    }
}
