// Name holder of the attribute Params: CommonUtils.GetName(Mcr_Params_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class Mcr_Params_db
    {
        public static readonly Mcr_Params_db Key = new Mcr_Params_db();

        public string Params { get; set; }
    }
}
