namespace RenroTo.Models.Products
{
    ///<summary>
    /// Class representing conduit fittings product data.
    ///</summary>
    public class ConduitFittingsProduct : ElectricalFittingProductBase
    {
        /// <summary>
        /// Initializes an instance of the ConduitFittingsProduct class.
        /// </summary>
        public ConduitFittingsProduct()
        {
        }
    }
}
