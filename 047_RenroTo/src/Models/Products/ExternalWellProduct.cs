/*
 * Keeps an external well product's dimensions and plumbing connection port sizes in step with its
 * model parameters on read and on save, but only while IsNotSModeTwo holds. Otherwise, saving
 * strips the port size and waterflow range attributes instead. HandleExcludeApplication picks
 * fixed code pairs from the same check plus IsLodOnly. The extension class supplies the port size
 * refresh for both paths and accepts any BaseElement.
 */
using System.Collections.Generic;
using System.Linq;
using RenroTo.Interfaces;
using RenroTo.Models;
using RenroTo.Qbase;
using RenroTo.Utils;
using RenroTo.Validators;
using System;
using System.Xml.Linq;
using RenroTo.Models.Qmd.Calculators;
using RenroTo.Models.Qmd.Validators;
using RenroTo.Utils.Converters;
using RenroTo.Utils.Enums;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Models.Products
{
    public class ExternalWellProduct : Product
    {
        public override void ProductUpdateAfterRead(uint classId, QbaseHandlers.QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            // Dimensions are refreshed from model parameters and the port sizes rewritten before
            // the base read handling runs.
            if (IsNotSModeTwo())
            {
                UpdateDimensionsFromQmodelParams(isCreateMissingQmodelParams);
                this.UpdateConnectionPortSizesForPlumbing();
            }
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }
        public override void MoveValuesToVariant(Variant variant)
        {
            // Series have no unit specific connection port sizes
            MoveToVariant<object[]>("ConnectionPortSizes", variant);
            // Only port sizes, weight and manufacturer product id are moved into the variant by
            // this override.
            MoveToVariant<float>("Weight", variant);
            MoveToVariant<string>("qpdManufacturerProdId", variant);
        }

        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            if (IsNotSModeTwo())
            {
                // Dim_W is removed before dimensions are written back to the model parameters.
                Attributes.Remove(MCDbIds.Dim_W.GetName());
                UpdateQmodelParamsFromDimensions();
                this.UpdateConnectionPortSizesForPlumbing();
            }
            else
            {
                // series have no unit specific connection port sizes/airflowranges
                Attributes.Remove(MCDbIds.ConnectionPortSizes.GetName());
                Attributes.Remove(MCDbIds.WaterflowRange.GetName());
            }
            base.ProductUpdateBeforeSave(updateVersion);
        }
        /// <summary>
        /// A non-empty exclude is passed on unchanged. With an empty one, IsNotSModeTwo is checked
        /// before IsLodOnly, so the LoD-only flag matters only when it holds.
        /// </summary>
        public override void HandleExcludeApplication(string exclude = "")
        {
            if (exclude.Equals(string.Empty))
            {
                if (IsNotSModeTwo())
                {
                    if (IsLodOnly)
                        base.HandleExcludeApplication("MC182,MRV182");
                    else
                        base.HandleExcludeApplication("MC141,MRV142");
                }
                else
                    base.HandleExcludeApplication("MC221,MRV221");
            }
            else
                base.HandleExcludeApplication(exclude);
        }

        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            return base.Clone<ExternalWellProduct>(selectedAttributes, cloneClassID, selectedDatasets);
        }
    }

    public static class ExternalWellExtensions
    {
        /// <summary>
        /// Writes the element's port size list into its ConnectionPortSizes attribute, or clears
        /// that attribute when the list is empty; an element without the attribute is left
        /// unchanged either way.
        /// </summary>
        public static void UpdateConnectionPortSizesForPlumbing(this BaseElement element)
        {
            var portsSizes = element.GetConnectionPortSizeList(true);
            if (portsSizes.Count > 0)
            {
                ProductAttribute connectionPortSizesAttribute;
                if (element.TryGetAttribute(MCDbIds.ConnectionPortSizes.GetName(), out connectionPortSizesAttribute))
                {
                    connectionPortSizesAttribute.SetValue<object[]>(portsSizes.ToArray());
                }
            }
            else
            {
                ProductAttribute connectionPortSizesAttribute2;
                if (element.TryGetAttribute(MCDbIds.ConnectionPortSizes.GetName(), out connectionPortSizesAttribute2))
                {
                    connectionPortSizesAttribute2.Clear();
                }
            }
        }
    }
}
