// Mirror of the database record CHnDpCurve (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CHnDpCurve
    {
        public float Qv;
        public float Dp;
    }
}
