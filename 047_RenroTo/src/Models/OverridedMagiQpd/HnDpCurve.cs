// Mirror of the database record HnDpCurve (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class HnDpCurve
    {
        public float Qv;
        public float Dp;
    }
}
