// Mirror of the database record CQvDpPoints (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CQvDpPoints
    {
        public float Qv;
        public float Dp;
    }
}
