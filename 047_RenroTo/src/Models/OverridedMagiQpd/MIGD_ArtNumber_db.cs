// Name holder of the attribute ArtNumber: CommonUtils.GetName(MIGD_ArtNumber_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MIGD_ArtNumber_db
    {
        public static readonly MIGD_ArtNumber_db Key = new MIGD_ArtNumber_db();

        public string ArtNumber { get; set; }
    }
}
