// Mirror of the database record CEffectiveArea (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CEffectiveArea
    {
        public short Width;
        public short Height;
        public float Area;
    }
}
