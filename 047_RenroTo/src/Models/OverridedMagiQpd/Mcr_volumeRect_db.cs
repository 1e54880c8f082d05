// Name holder of the attribute volumeRect: CommonUtils.GetName(Mcr_volumeRect_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class Mcr_volumeRect_db
    {
        public static readonly Mcr_volumeRect_db Key = new Mcr_volumeRect_db();

        public string volumeRect { get; set; }
    }
}
