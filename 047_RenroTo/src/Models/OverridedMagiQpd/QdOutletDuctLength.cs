// Name holder of the attribute QdOutletDuctLength: CommonUtils.GetName(() => QdOutletDuctLength.dOutletDuctLength) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QdOutletDuctLength
    {
        public static readonly QdOutletDuctLength dOutletDuctLength = new QdOutletDuctLength();

        public string qdOutletDuctLength { get; set; }
    }
}
