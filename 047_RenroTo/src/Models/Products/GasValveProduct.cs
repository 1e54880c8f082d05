/*
 * Gas valve piping product that writes QMD params from its dimensions before the base save and
 * supplies a default exclusion list when none is given.
 */
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenroTo.Models.Products
{
    public class GasValveProduct : PipingProduct
    {
        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            //this will get the values from the QMD
            UpdateQmodelParamsFromDimensions();

            base.ProductUpdateBeforeSave(updateVersion);
        }

        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            base.ProductSpecificInitializationOnCreate(isCreatedByTemplate, qbaseController);
        }

        public override void HandleExcludeApplication(string exclude = "")
        {
            // An empty argument is replaced by the default list MC,MRV192; any other value is
            // passed on unchanged.
            if (exclude.Equals(string.Empty))
            {
                base.HandleExcludeApplication("MC,MRV192");
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            // The requested cloneClassID is passed through to the base clone.
            return base.Clone<GasValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }
    }
}
