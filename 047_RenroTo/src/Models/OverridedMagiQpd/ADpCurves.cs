// The model's adjustment curve point ADpCurves over its database record CaDpCurves.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class ADpCurves : CaDpCurves
    {
        /// <summary>The adjustment position (a).</summary>
        public float Adjustment => a;
    }
}
