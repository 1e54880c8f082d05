// Mirror of the database record WnDeviceDimData (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class WnDeviceDimData
    {
        public short Func;
        public short DN;
        public float QvMin;
        public float QvMax;
        public float DpMin;
        public float DpMax;
    }
}
