namespace RenroTo.Models.Products
{
    ///<summary>
    /// Class representing cable tray fittings product data.
    ///</summary>
    public class CableTrayFittingsProduct : ElectricalFittingProductBase
    {
        /// <summary>
        /// Initializes an instance of the CableTrayFittingsProduct class.
        /// </summary>
        public CableTrayFittingsProduct()
        {
        }
    }
}
