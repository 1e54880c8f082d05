// Name holder of the attribute QdOutletDuctWidth: CommonUtils.GetName(() => QdOutletDuctWidth.dOutletDuctWidth) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QdOutletDuctWidth
    {
        public static readonly QdOutletDuctWidth dOutletDuctWidth = new QdOutletDuctWidth();

        public string qdOutletDuctWidth { get; set; }
    }
}
