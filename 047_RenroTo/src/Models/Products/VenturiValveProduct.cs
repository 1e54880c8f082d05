using RenroTo.QbaseHandlers;
using System.Collections.Generic;

namespace RenroTo.Models.Products
{
    /// <summary>
    /// This class handles the venturivalve product type
    /// </summary>
    public class VenturiValveProduct : Product
    {
        /// <summary>
        /// Handles exclude application within the product
        /// </summary>
        /// <param name="exclude"></param>
        public override void HandleExcludeApplication(string exclude = "")
        {
            // An empty exclude string selects the class default; any other value passes through.
            if (exclude.Equals(string.Empty))
            {
                // The default lists the bare code MC rather than a numbered one, alongside MRV212.
                base.HandleExcludeApplication("MC,MRV212");
            }
            else
            {
                base.HandleExcludeApplication(exclude);
            }
        }

        #region Cloning

        /// <summary>
        /// Clones the product based on the cloneClassID or if no clone class id is set the product will be cloned as the type
        /// specified when called by callers such as Product.Clone<VenturiValveProduct>(...);
        /// </summary>
        /// <typeparam name="T">The product type calling this function</typeparam>
        /// <param name="selectedAttributes">List of attributes that will be cloned</param>
        /// <param name="cloneClassID">the classID from catalog</param>
        /// <returns></returns>
        public override Product Clone<T>(Dictionary<string, ProductAttribute> selectedAttributes = null,
            uint? cloneClassID = null, List<Dataset> selectedDatasets = null)
        {
            // A catalog class ID decides the resulting product type, so a venturi valve can become
            // a piping product type; without one it stays a VenturiValveProduct.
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
                return base.Clone<VenturiValveProduct>(selectedAttributes, cloneClassID, selectedDatasets);
            }
            
            return base.Clone<VenturiValveProduct>(selectedAttributes, null, selectedDatasets);
        }

        #endregion Cloning
    }
}
