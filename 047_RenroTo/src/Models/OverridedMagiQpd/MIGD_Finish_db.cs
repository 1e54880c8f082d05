// Name holder of the attribute Finish: CommonUtils.GetName(MIGD_Finish_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MIGD_Finish_db
    {
        public static readonly MIGD_Finish_db Key = new MIGD_Finish_db();

        public string Finish { get; set; }
    }
}
