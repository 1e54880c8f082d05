// Mirror of the database record TubeSeries (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class TubeSeries
    {
        public short DN;
        public float Din;
        public float Dout;
        public short Size;
    }
}
