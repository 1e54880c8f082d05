using RenroTo.QbaseHandlers;
using RenroTo.Utils;
using System.Collections.Generic;

namespace RenroTo.Models.Products
{
    /// <summary>
    /// This class handles the threeportvalve product type
    /// </summary>
    public class ThreePortValveProduct : PipingProduct
    {
        /// <summary>
        /// Updates the product after read
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="qbaseController"></param>
        /// <param name="isCreateMissingQmodelParams"></param>
        public override void ProductUpdateAfterRead(uint classId, QbaseController qbaseController, bool isCreateMissingQmodelParams = true)
        {
            // Adds nothing to the base read.
            base.ProductUpdateAfterRead(classId, qbaseController, isCreateMissingQmodelParams);
        }

        /// <summary>
        /// Prepares the product to be saved
        /// </summary>
        /// <param name="updateVersion">bool flag true if the version should be updated, that is when clicking save product or version
        /// Set it to false if the version should not be updated, that is when clicking clone as new version</param>
        public override void ProductUpdateBeforeSave(bool updateVersion = true)
        {
            // Behaviour is set before the base save so it is stored with the product.
            SetBehaviour();
            base.ProductUpdateBeforeSave(updateVersion);
        }

        /// <summary>
        /// Handles exclude application within the product
        /// </summary>
        /// <param name="exclude"></param>
        public override void HandleExcludeApplication(string exclude = "")
        {
            if (exclude.Equals(string.Empty))
            {
                // The default excludes MC191 and MRV191 whatever IsLodOnly is.
                base.HandleExcludeApplication("MC191,MRV191");
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        public override void ProductSpecificInitializationOnCreate(bool isCreatedByTemplate, 
            QbaseController qbaseController)
        {
            // The base initialization is not called here.
            SetBehaviour();
        }

        /// <summary>
        /// Sets the behaviour based on the product and its variants
        /// </summary>
        private void SetBehaviour()
        {
            // Only products whose pipes meet at 90 degrees get behaviour codes; others keep their
            // current value.
            if (IsPipeAngle90Degrees() == true)
            {
                ProductAttribute behaviourAttribute;
                // The lookup result is not checked; a missing Behaviour attribute gives a null
                // reference below.
                TryGetAttribute(eaid.eaidBehaviour_LOV_.GetMCName(), out behaviourAttribute);

                behaviourAttribute.SetValue<List<long>>(new List<long>() { 108004, 101301, 101302, 101201, 101202, 103006, 107001, 109001 });
            }
        }

        #region Cloning

        /// <summary>
        /// Clones the product based on the cloneClassID or if no clone class id is set the product will be cloned as the type
        /// specified when called by callers such as Product.Clone<ThreePortValveProduct>(...);
        /// </summary>
        /// <typeparam name="T">The product type calling this function</typeparam>
        /// <param name="selectedAttributes">List of attributes that will be cloned</param>
        /// <param name="cloneClassID">the classID from catalog</param>
        /// <returns></returns>
        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null, 
            uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            // A catalog class ID decides the resulting product type; without one the clone stays a
            // ThreePortValveProduct.
            if (cloneClassID != null)
            {
                switch (cloneClassID)
                {
                    case (uint)DeviceClassIDCatalog.PipeComponent:
                        return base.Clone<OtherPipeComponentProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.Valves:
                        return base.Clone<OtherValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.RadiatorValves:
                        return base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.RadiatorSetValves:
                        return base.Clone<RadiatorValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.StopValves:
                        return base.Clone<StopValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.BalancingValves:
                        return base.Clone<BalancingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.ThreePortValves:
                        return base.Clone<ThreePortValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                    case (uint)DeviceClassIDCatalog.MixingValves:
                        return base.Clone<MixingValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
                }

                // Class IDs not listed fall back to this class, keeping the given ID.
                return base.Clone<ThreePortValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
            }

            return base.Clone<ThreePortValveProduct>(selectedAttributes, null, selectedDatasets);
        }
        #endregion Cloning
    }
}
