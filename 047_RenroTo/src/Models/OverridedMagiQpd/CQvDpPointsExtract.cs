// Mirror of the database record CQvDpPointsExtract (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CQvDpPointsExtract
    {
        public float FanSpeed;
        public float Voltage;
        public float Qv;
        public float Dp;
    }
}
