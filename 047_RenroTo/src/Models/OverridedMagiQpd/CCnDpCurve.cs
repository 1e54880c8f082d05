// Mirror of the database record CCnDpCurve (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CCnDpCurve
    {
        public float Qv;
        public float Dp;
    }
}
