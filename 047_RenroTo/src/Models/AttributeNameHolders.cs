// Name holders for CommonUtils.GetName: each carries one attribute id under the attribute's MC name, as an anonymous object does.
namespace RenroTo.Models
{
    /// <summary>An attribute named by its id in the AttributeID table; GetName gives its MC name.</summary>
    public class ByAIDPath
    {
        public ByAIDPath(AttributeID attributeId)
        {
            AttributeId = attributeId;
        }

        public AttributeID AttributeId { get; }
    }

    public class ak<T>
    {
        public ak(T shape) { Shape = shape; }
        public T Shape { get; }
    }

    public class am<T>
    {
        public am(T hnDeviceDimData) { HnDeviceDimData = hnDeviceDimData; }
        public T HnDeviceDimData { get; }
    }

    public class ao<T>
    {
        public ao(T aDpCurves) { this.aDpCurves = aDpCurves; }
        public T aDpCurves { get; }
    }

    public class bc<T>
    {
        public bc(T cProdConnectionPoints) { this.cProdConnectionPoints = cProdConnectionPoints; }
        public T cProdConnectionPoints { get; }
    }

    public class de<T>
    {
        public de(T qvDpPointsPump) { QvDpPointsPump = qvDpPointsPump; }
        public T QvDpPointsPump { get; }
    }

    public class el<T>
    {
        public el(T qmodelGroupNumbers) { QmodelGroupNumbers = qmodelGroupNumbers; }
        public T QmodelGroupNumbers { get; }
    }
}
