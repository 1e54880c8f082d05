// Mirror of the database record CQvDpPointsSupply (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CQvDpPointsSupply
    {
        public float FanSpeed;
        public float Voltage;
        public float Qv;
        public float Dp;
    }
}
