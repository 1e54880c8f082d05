// Name holder of the attribute QdBoxDischargeSoundAttenuationReal: CommonUtils.GetName(() => QdBoxDischargeSoundAttenuationReal.lw) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QdBoxDischargeSoundAttenuationReal
    {
        public static readonly QdBoxDischargeSoundAttenuationReal lw = new QdBoxDischargeSoundAttenuationReal();

        public string qdBoxDischargeSoundAttenuationReal { get; set; }
    }
}
