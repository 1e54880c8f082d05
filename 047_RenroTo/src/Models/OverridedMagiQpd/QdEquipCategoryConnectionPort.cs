// Name holder of the attribute QdEquipCategoryConnectionPort: CommonUtils.GetName(() => QdEquipCategoryConnectionPort.DpEquipCategoryConnectionPorts) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QdEquipCategoryConnectionPort
    {
        public static readonly QdEquipCategoryConnectionPort DpEquipCategoryConnectionPorts = new QdEquipCategoryConnectionPort();

        public string qdEquipCategoryConnectionPort { get; set; }
    }
}
