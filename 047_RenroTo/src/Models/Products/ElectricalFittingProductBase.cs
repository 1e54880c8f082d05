using RenroTo.Exceptions;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Models.Products
{
    /// <summary>
    /// Shared base for electrical fittings; shape lists are read and saved the same way as for duct
    /// series and fittings.
    /// </summary>
    public abstract class ElectricalFittingProductBase : CodeStructProduct
    {
        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            // Clones are always made as ConduitFittingsProduct, whatever the runtime type.
            return base.Clone<ConduitFittingsProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }

        /// <summary>
        /// The exclude argument is ignored; the list depends on the manufacturer, and elbows and
        /// conduit tees also exclude CRV.
        /// </summary>
        public override void HandleExcludeApplication(string exclude = "")
        {
            var excludeIds = "MC,MRV182";
            if (CommonUtils.IsGenericOrStandard(QbaseController.Current.Manufacturer))
            {
                excludeIds += ",CLOUD";
            }
            else
            {
                excludeIds += ",MCRV";
                if (ClassID == (uint)EnumCatalogueClass.mc_elbow ||
                     ClassID == (uint)EnumCatalogueClass.mc_tee_conduit)
                {
                    excludeIds += ",CRV";
                }
            }
            base.HandleExcludeApplication(excludeIds, false);
        }

        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            //this will get the values from the QMD
            UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
            //this will get the values from the old schema
            //use CylinderArrayToList (old schema) only if there is Shape Mode 4
            if (IsSizingMode4())
            {
                ShapeList = new List<Shape>(CylinderArrayToList());
            }
            //use RectanglesArrayToList (old schema) only if there is Shape Mode 3 or 5
            if (IsSizingMode5() || IsSizingMode3())
            {
                ShapeList = new List<Shape>(RectanglesArrayToList());
            }

            //ShapeListArrayToList (new schema) only if there is Shape Mode 3 or 5
            DistinctShapeList = DistinctRectanglesArrayToList();

            //RangeXYListArrayToList (new schema) only if there is Shape Mode 3
            RectangleRangeList = RectangleRangeArrayToList();
            
            // Old schema shapes fill the new distinct list only when both new lists are empty.
            if (ShapeList?.Count > 0 && DistinctShapeList.Count == 0 && RectangleRangeList.Count == 0)
            {
                foreach (var shape in ShapeList)
                {
                    DistinctShapeList.Add(shape);
                }
            }
        }

        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            //this will get the values from the QMD
            UpdateQmodelParamsFromDimensions();
            if (IsSizingMode3Or4Or5())
            {
                //this will set the values to the old schema
                ShapeListToArray();
                //this will set the values to the new schema
                DistinctShapeListToArray();
                //this will set the values to the new schema
                RectangleRangeListToArray();
            }

            base.ProductUpdateBeforeSave(updateVersion);
        }
    }

}
