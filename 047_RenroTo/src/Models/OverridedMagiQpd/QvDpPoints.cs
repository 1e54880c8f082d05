// Mirror of the database record QvDpPoints (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QvDpPoints
    {
        public float Qv;
        public float Dp;
    }
}
