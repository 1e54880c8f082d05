using System.Windows.Media.Media3D;
using BelviLix.Plugins;
using BelviLix.Plugins.MagiCOM;
using DalneNex.Connect.Common.Models;
using RenriRix.Data;
using RenriRix.Data.Cloud;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;

namespace DalneNex.Connect.AutoCAD
{
    /// <summary>The drawing objects of radiators, radiator couplings and other product parts.</summary>
    public partial class ProductCreator
    {
        /// <summary>Creates the radiator at the origin, raised to its installation height in the current UCS.</summary>
        protected string AddRadiatorDrawingObject(ProductData productData, out double heightMm)
        {
            return AddProductPartAtHeight(productData, out heightMm);
        }

        protected string AddRadiatorCouplingDrawingObject(ProductData productData, out double heightMm)
        {
            return AddProductPartAtHeight(productData, out heightMm);
        }

        private string AddProductPartAtHeight(ProductData productData, out double heightMm)
        {
            heightMm = productData.AdditionalData.Position.Height;
            return CreateOtherPartTypeObject(null, productData,
                ACADUtils.TransformByUCSNoInverse(new Point3D(0, 0, heightMm)),
                ACADUtils.TransformByUCS(new Vector3D(1, 0, 0)),
                productData.AdditionalData.VentilationData?.SystemData?.Id ?? string.Empty);
        }

        /// <summary>Creates a product part that is no air terminal (a system part of a ceiling group) at the position given.</summary>
        protected string CreateOtherPartTypeObject(VentilationCeilingProduct ceilingProduct, ProductData productData, Point3D position, Vector3D direction, string systemId)
        {
            var cloud = (ProductDataCloud)productData;
            return MagiComUtils.GetMagiComUtilsInstance().CreateCustomObjectWithCustomClass(
                systemId,
                position,
                direction,
                new Vector3D(0, 0, 1),
                MagiDefines.GetTypeDefineByQPDClassName(productData.ClassName),
                cloud.IsFamilyInsert ? cloud.ProductID : cloud.VariantID,
                string.Empty,
                productData.ClassName);
        }
    }
}
