// Mirror of the database record WnDpCurve (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class WnDpCurve
    {
        public float Qv;
        public float Dp;
    }
}
