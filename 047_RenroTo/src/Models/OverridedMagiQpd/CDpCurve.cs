// Mirror of the database record CDpCurve (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CDpCurve
    {
        public float Qv;
        public float Dp;
    }
}
