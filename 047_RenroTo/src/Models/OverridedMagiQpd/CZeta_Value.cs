// Mirror of the database record CZeta_Value (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CZeta_Value
    {
        public byte[] Code;
        public short Size;
        public float Zeta_value;
    }
}
