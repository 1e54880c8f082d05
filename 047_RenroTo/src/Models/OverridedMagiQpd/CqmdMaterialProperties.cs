// Mirror of the database record CqmdMaterialProperties (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CqmdMaterialProperties
    {
        public byte[] Name;
        public byte[] Value;
    }
}
