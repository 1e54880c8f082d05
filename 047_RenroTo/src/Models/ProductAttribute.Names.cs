// The untyped value accessors and the MC names of the manifold and gas product attributes (nameof(ProductAttribute.SIa.X)).
namespace RenroTo.Models
{
    public partial class ProductAttribute
    {
        /// <summary>The value, whatever its type.</summary>
        public object GetValue()
        {
            return GetValue<object>();
        }

        public object SetValue(object value)
        {
            return SetValue<object>(value);
        }

        public enum SIa : short
        {
            qConnSizes = 1647,
            hnDeviceDimData = 1649,
            DpCurve = 1651,
            ADpCurvesManifold = 1652,
            hnElectConnData = 1694,
            qConnDiameters = 1102,
            qPortWblockCol = 7415,
            numberOfMainConnections = 7416,
            numberOfSubConnections = 7417
        }
    }
}
