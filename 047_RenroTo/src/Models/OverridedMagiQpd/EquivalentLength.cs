// Mirror of the database record EquivalentLength (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class EquivalentLength
    {
        public short DN1;
        public short DN2;
        public float Leqv1;
        public float Leqv2;
    }
}
