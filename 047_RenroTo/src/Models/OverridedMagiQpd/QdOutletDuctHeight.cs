// Name holder of the attribute QdOutletDuctHeight: CommonUtils.GetName(() => QdOutletDuctHeight.dOutletDuctHeight) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QdOutletDuctHeight
    {
        public static readonly QdOutletDuctHeight dOutletDuctHeight = new QdOutletDuctHeight();

        public string qdOutletDuctHeight { get; set; }
    }
}
