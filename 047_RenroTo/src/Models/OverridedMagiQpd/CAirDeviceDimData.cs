// Mirror of the database record CAirDeviceDimData (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CAirDeviceDimData
    {
        public short Fnc;
        public short d1;
        public short d2;
        public float qv;
        public float dp;
        public float qvmin;
        public float qvmax;
        public float dpmin;
        public float dpmax;
        public short unit;
    }
}
