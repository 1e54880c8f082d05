/*
 * Handles duct series and fitting products whose sizes come from QMD params and from shape lists
 * kept in an old and a new schema. After a read it rebuilds ShapeList from the old schema
 * according to the sizing mode, then loads the new-schema lists. If both new lists are empty it
 * falls back to the old shapes, and it sets the round or rectangle flag from CodeStructALL. It
 * then fills or pads qpdSubTypeCode and connectionTypeId for the catalogue class. Before a save it
 * writes shapes back to both schemas and sets a non-empty connectionTypeId to the length that
 * class uses.
 */
using RenroTo.Exceptions;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Models.Products
{
    public class DuctSeriesAndFittingsProduct : CodeStructProduct
    {
        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            //this will get the values from the QMD
            UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
            //this will get the values from the old schema
            //use CylinderArrayToList (old schema) only if there is Shape Mode 4
            if (IsSizingMode4())
            {
                // When a mode 4 check and a mode 3 or 5 check both hold, the rectangle list below
                // replaces this cylinder list.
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
            
            // Old-schema shapes are copied into DistinctShapeList only when both new-schema lists
            // came back empty. A product that has shapes only in the old schema therefore still
            // shows them in the new list.
            if (ShapeList?.Count > 0 && DistinctShapeList.Count == 0 && RectangleRangeList.Count == 0)
            {
                foreach (var shape in ShapeList)
                {
                    DistinctShapeList.Add(shape);
                }
            }

            // Must run before the qpdSubTypeCode defaults below, which read IsRoundDuct and
            // IsRectangleDuct.
            checkDuctForm();

            // Attributes to set initial default value instead of using templates
            if (Attributes.ContainsKey("qpdSubTypeCode"))
            {
                var qpdSubTypeCode = Attributes["qpdSubTypeCode"].GetValue<List<short>>();
                // Only an absent or empty value gets a default. Round ducts and ducts of neither
                // form get five zeros, and rectangular ducts start with 1.
                if (qpdSubTypeCode == null || qpdSubTypeCode.Count == 0)
                {
                    if (IsRoundDuct)
                    {
                        Attributes["qpdSubTypeCode"].SetValue(new List<short> { 0, 0, 0, 0, 0 });
                    }
                    else if (IsRectangleDuct)
                    {
                        Attributes["qpdSubTypeCode"].SetValue(new List<short> { 1, 0, 0, 0, 0 });
                    } else
                    {
                        Attributes["qpdSubTypeCode"].SetValue(new List<short> { 0, 0, 0, 0, 0 });
                    }
                }
            }

            if (Attributes.ContainsKey("connectionTypeId"))
            {
                var connectionTypeId = Attributes["connectionTypeId"].GetValue<List<short>>();
                // Default length per class: 4 for reducing fittings, 3 for turn elbows and shoot
                // fittings, 2 for the branch, vertical elbow, bronze and undercut classes, and 1
                // for any other class.
                if (connectionTypeId == null || connectionTypeId.Count == 0)
                {
                    if (ClassID == (uint)EnumCatalogueClass.mc_fitting_reducing)
                    {
                        Attributes["connectionTypeId"].SetValue(new List<short> { 0, 0, 0, 0 });
                    }
                    else if (ClassID == (uint)EnumCatalogueClass.mc_elbow_turn || ClassID == (uint)EnumCatalogueClass.mc_fitting_shoot)
                    {
                        Attributes["connectionTypeId"].SetValue(new List<short> { 0, 0, 0 });
                    }
                    else if (ClassID == (uint)EnumCatalogueClass.mc_branch_two_off || 
                             ClassID == (uint)EnumCatalogueClass.mc_elbow_vertical ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_bronze ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_undercut ||
                             ClassID == (uint)EnumCatalogueClass.mc_elbow_turn ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_reducing ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_shoot)
                    {
                        Attributes["connectionTypeId"].SetValue(new List<short> { 0, 0 });
                    } else
                    {
                        Attributes["connectionTypeId"].SetValue(new List<short> { 0 });
                    }
                }
            }


            // Pads a shorter stored list with zeros to three entries, so [5] becomes [5, 0, 0].
            // Lists already at three entries or longer stay as they are.
            if (ClassID == (uint)EnumCatalogueClass.mc_elbow_turn || ClassID == (uint)EnumCatalogueClass.mc_fitting_shoot)
            {
                if (Attributes.ContainsKey("connectionTypeId") && Attributes["connectionTypeId"].GetValue<List<short>>() != null)
                {
                    var connectionTypeId = Attributes["connectionTypeId"].GetValue<List<short>>();
                    if (connectionTypeId.Count == 1)
                    {
                        Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], 0, 0 });
                    }
                    else if (connectionTypeId.Count == 2)
                    {
                        Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], connectionTypeId[1], 0 });
                    }
                }
            }
            // Pads the same way to four entries, so [5, 7] becomes [5, 7, 0, 0].
            if (ClassID == (uint)EnumCatalogueClass.mc_fitting_reducing)
            {
                if (Attributes.ContainsKey("connectionTypeId") && Attributes["connectionTypeId"].GetValue<List<short>>() != null)
                {
                    var connectionTypeId = Attributes["connectionTypeId"].GetValue<List<short>>();
                    if (connectionTypeId.Count == 1)
                    {
                        Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], 0, 0, 0 });
                    } else if (connectionTypeId.Count == 2)
                    {
                        Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], connectionTypeId[1], 0, 0 });
                    } else if (connectionTypeId.Count == 3)
                    {
                        Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], connectionTypeId[1], connectionTypeId[2], 0 });
                    }
                }
            }

            // Editing is turned off through IsEditEnabled for any product whose shapeNumber
            // attribute holds a value.
            if (Attributes.ContainsKey("shapeNumber") && Attributes["shapeNumber"].IsValueSet)
            {
                this.IsEditEnabled = false;
            }

        }

        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            //this will get the values from the QMD
            UpdateQmodelParamsFromDimensions();

            // Shape lists are written to both schemas only in sizing modes 3, 4 and 5; in other
            // modes the stored shape arrays are left untouched.
            if (IsSizingMode3Or4Or5())
            {
                //this will set the values to the old schema
                ShapeListToArray();
                //this will set the values to the new schema
                DistinctShapeListToArray();
                //this will set the values to the new schema
                RectangleRangeListToArray();
            }

            // Unlike the zero padding after a read, saving fills a short list by repeating its
            // first entry and cuts a long list to the class length. For a turn elbow, [2, 5] is
            // saved as [2, 2, 2] and [1, 2, 3, 4] as [1, 2, 3]. A list already at the class length
            // is kept.
            if (Attributes.ContainsKey("connectionTypeId"))
            {
                var connectionTypeId = Attributes["connectionTypeId"].GetValue<List<short>>();
                if (connectionTypeId != null && connectionTypeId.Count > 0)
                {
                    if (ClassID == (uint)EnumCatalogueClass.mc_fitting_reducing)
                    {
                        if (connectionTypeId.Count > 4)
                        {
                            Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], connectionTypeId[1], connectionTypeId[2], connectionTypeId[3] });
                        }
                        else if (connectionTypeId.Count < 4)
                        {
                            // This reads the first entry; an empty list is left as it is above.
                            Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], connectionTypeId[0], connectionTypeId[0], connectionTypeId[0] });
                        }
                    }
                    else if (ClassID == (uint)EnumCatalogueClass.mc_elbow_turn || ClassID == (uint)EnumCatalogueClass.mc_fitting_shoot)
                    {
                        if (connectionTypeId.Count > 3)
                        {
                            Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], connectionTypeId[1], connectionTypeId[2] });
                        }
                        else if (connectionTypeId.Count < 3)
                        {
                            Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], connectionTypeId[0], connectionTypeId[0] });
                        }
                    }
                    else if (ClassID == (uint)EnumCatalogueClass.mc_branch_two_off || 
                             ClassID == (uint)EnumCatalogueClass.mc_elbow_vertical || 
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_bronze ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_undercut ||
                             ClassID == (uint)EnumCatalogueClass.mc_elbow_turn ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_reducing ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_shoot)
                    {
                        if (connectionTypeId.Count > 2)
                        {
                            Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], connectionTypeId[1] });
                        }
                        else if (connectionTypeId.Count < 2)
                        {
                            Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0], connectionTypeId[0] });
                        }
                    } else
                    {
                        // Any other class keeps only its first entry, even when the list already
                        // holds just one.
                        Attributes["connectionTypeId"].SetValue(new List<short> { connectionTypeId[0] } );
                    }
                }
            }

            base.ProductUpdateBeforeSave(updateVersion);
        }


        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            // On creation connectionTypeId is reset to zeros of the class length, whatever it held
            // before.
            if (Attributes.ContainsKey("connectionTypeId"))
            {
                if (ClassID == (uint)EnumCatalogueClass.mc_fitting_reducing)
                {
                    Attributes["connectionTypeId"].SetValue(new List<short> { 0, 0, 0, 0 });
                } else if (ClassID == (uint)EnumCatalogueClass.mc_elbow_turn || ClassID == (uint)EnumCatalogueClass.mc_fitting_shoot)
                {
                    Attributes["connectionTypeId"].SetValue(new List<short> { 0, 0, 0 });
                } else if (ClassID == (uint)EnumCatalogueClass.mc_branch_two_off || 
                             ClassID == (uint)EnumCatalogueClass.mc_elbow_vertical ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_bronze ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_undercut ||
                             ClassID == (uint)EnumCatalogueClass.mc_elbow_turn ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_reducing ||
                             ClassID == (uint)EnumCatalogueClass.mc_fitting_shoot)
                {
                    Attributes["connectionTypeId"].SetValue(new List<short> { 0, 0 });
                } else
                {
                    Attributes["connectionTypeId"].SetValue(new List<short> { 0 });
                }
            }
            // qpdSubTypeCode is set only when the duct is already flagged round or rectangular;
            // otherwise it keeps its value.
            if (Attributes.ContainsKey("qpdSubTypeCode"))
            {
                if (IsRoundDuct)
                {
                    Attributes["qpdSubTypeCode"].SetValue(new List<short> { 0, 0, 0, 0, 0 });
                }
                else if (IsRectangleDuct)
                {
                    Attributes["qpdSubTypeCode"].SetValue(new List<short> { 1, 0, 0, 0, 0 });
                }
            }
        }

        public override void HandleExcludeApplication(string exclude = "")
        {
            // Example: a manufacturer that is not generic or standard, with a flexible fitting,
            // gives MC,MRV182,MCRV,CRV. A generic or standard manufacturer gives MC,MRV182,CLOUD.
            var excludeIds = "MC,MRV182";
            if (CommonUtils.IsGenericOrStandard(QbaseController.Current.Manufacturer))
            {
                excludeIds += ",CLOUD";
            }
            else
            {
                excludeIds += ",MCRV";
                if (ClassID == (uint)EnumCatalogueClass.mc_fitting_flexible)
                {
                    excludeIds += ",CRV";
                }
            }
            base.HandleExcludeApplication(excludeIds, false);
        }


        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            return base.Clone<DuctSeriesAndFittingsProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }

        /// <summary>
        /// A rectangular duct needs both {H and {B in the text; failing that, {D marks a round one,
        /// so text containing {H, {B and {D counts as rectangular. A missing or empty attribute, or
        /// text with none of these markers, leaves both flags as they were.
        /// </summary>
        public void checkDuctForm()
        {
            if (Attributes.ContainsKey("CodeStructALL"))
            {

                string codeStruct = Attributes["CodeStructALL"].GetValue<String>();
                if (!string.IsNullOrEmpty(codeStruct))
                {
                    if (codeStruct.Contains("{H") && codeStruct.Contains("{B"))
                    {
                        IsRectangleDuct = true;
                        IsRoundDuct = false;
                    }
                    else if (codeStruct.Contains("{D"))
                    {
                        IsRectangleDuct = false;
                        IsRoundDuct = true;
                    }
                }
            }
        }
    }

}
