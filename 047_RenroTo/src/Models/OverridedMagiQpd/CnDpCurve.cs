// Mirror of the database record CnDpCurve (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CnDpCurve
    {
        public float Qv;
        public float Dp;
    }
}
