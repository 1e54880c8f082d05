// Mirror of the database record DpCurve (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class DpCurve
    {
        public float Qv;
        public float Dp;
    }
}
