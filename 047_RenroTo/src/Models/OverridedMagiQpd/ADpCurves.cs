// Mirror of the database record ADpCurves (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class ADpCurves
    {
        public float a;
        public float Qv;
        public float Dp;

        /// <summary>The adjustment position (a).</summary>
        public float Adjustment => a;
    }
}
