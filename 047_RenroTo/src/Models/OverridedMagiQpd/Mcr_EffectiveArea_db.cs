// Name holder of the attribute EffectiveArea: CommonUtils.GetName(Mcr_EffectiveArea_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class Mcr_EffectiveArea_db
    {
        public static readonly Mcr_EffectiveArea_db Key = new Mcr_EffectiveArea_db();

        public string EffectiveArea { get; set; }
    }
}
