// Mirror of the database record CCnDeviceDimData (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CCnDeviceDimData
    {
        public short Func;
        public short DN;
        public float QvMin;
        public float QvMax;
        public float DpMin;
        public float DpMax;
    }
}
