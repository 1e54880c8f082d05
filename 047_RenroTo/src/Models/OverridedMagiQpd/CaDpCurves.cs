// Mirror of the database record CaDpCurves: one adjustment curve point (adjustment a, flow, pressure).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CaDpCurves
    {
        public float a;
        public float Qv;
        public float Dp;
    }
}
