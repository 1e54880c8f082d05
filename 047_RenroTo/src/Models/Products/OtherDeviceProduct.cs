/*
 * Adds handling of an HnDeviceDimData attribute to the base Product. The attribute gets a default
 * object on creation, unless the product came from a template, and again after a read whenever its
 * value is null. Its name is also appended to the diagram-limit list. Dimensions and qmodel params
 * are synced in both directions around the base read and save, and the pressure list gains
 * DpCurve.
 */
using Log4NetWrapper;
using RenroTo.Controllers;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using System;
using System.Collections.Generic;

namespace RenroTo.Models.Products
{
    public class OtherDeviceProduct : Product
    {
        public List<InstallationDef> InstallationDefList { get; set; }

        /// <summary>
        /// Builds a new dictionary on each read that holds the base entries. The List values are
        /// added as they are, not copied.
        /// </summary>
        public override Dictionary<Dataset, List<string>> AvailableDatasets
        {
            get
            {
                Dictionary<Dataset, List<string>> baseAvailableDatasets = new Dictionary<Dataset, List<string>>();
                CommonUtils.ForEach(base.AvailableDatasets, (x) => { baseAvailableDatasets.Add(x.Key, x.Value); });
                return baseAvailableDatasets;
            }
        }


        /// <summary>
        /// Returns a new list on every read, so the appended name never piles up across calls.
        /// </summary>
        public override List<string> DiagramLimitAttributes
        {
            get
            {
                List<string> result = new List<string>();
                base.DiagramLimitAttributes.ForEach((x) => { result.Add(x); });
                result.Add("HnDeviceDimData");
                return result;
            }
        }

        /// <summary>
        /// Works like DiagramLimitAttributes, appending DpCurve to a fresh copy of the base list.
        /// </summary>
        public override List<string> PressureAttributes
        {
            get
            {
                List<string> result = new List<string>();
                base.PressureAttributes.ForEach((x) => { result.Add(x); });
                result.Add("DpCurve");
                return result;
            }
        }

        /// <summary>
        /// Dimensions are refreshed from qmodel params first. Then a null HnDeviceDimData value
        /// gets a fresh object with Func 10, and only after that does the base run.
        /// </summary>
        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            this.UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
            ProductAttribute productAttribute = null;
            this.TryGetAttribute(CommonUtils.GetName<MipsHnDeviceDimData_42800_1_db>(MipsHnDeviceDimData_42800_1_db.Key), out productAttribute);
            if (productAttribute != null && productAttribute.GetValue<object>() == null)
            {
                HnDeviceDimData val = new HnDeviceDimData();
                val.Func = 10;
                productAttribute.SetValue<object>(val);
            }
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        /// <summary>
        /// Pushes dimension edits back into qmodel params before the base save runs.
        /// </summary>
        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            this.UpdateQmodelParamsFromDimensions();
            base.ProductUpdateBeforeSave(updateVersion);
        }

        /// <summary>
        /// An empty argument picks the default string by IsLodOnly; any other string is passed
        /// through unchanged.
        /// </summary>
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
                    base.HandleExcludeApplication("MC141,MRV141");
                }
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        /// <summary>
        /// Products created from a template keep the template's HnDeviceDimData. Otherwise, when
        /// the attribute exists, its value is replaced by a new object with DpMin 1.
        /// </summary>
        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, QbaseController qbaseController)
        {
            if (!isCreatedByTemplate)
            {
                ProductAttribute hnDeviceDimDataAttr = null;
                this.TryGetAttribute(CommonUtils.GetName<MipsHnDeviceDimData_42800_1_db>(MipsHnDeviceDimData_42800_1_db.Key), out hnDeviceDimDataAttr);
                if (hnDeviceDimDataAttr != null)
                {
                    HnDeviceDimData hnDeviceDimData = new HnDeviceDimData();
                    hnDeviceDimData.DpMin = 1f;
                    hnDeviceDimDataAttr.SetValue<object>(hnDeviceDimData);
                }
            }
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            return base.Clone<OtherDeviceProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }
    }
}
