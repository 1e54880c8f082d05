// A radiator's effective-area row around its CEffectiveArea record.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class EffectiveArea
    {
        public EffectiveArea(CEffectiveArea effectiveArea)
        {
            CEffectiveArea = effectiveArea ?? new CEffectiveArea();
        }

        public CEffectiveArea CEffectiveArea { get; set; }
    }
}
