// Name holder of the attribute ConstructionWidth: CommonUtils.GetName(Mcm_ConstructionWidth_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class Mcm_ConstructionWidth_db
    {
        public static readonly Mcm_ConstructionWidth_db Key = new Mcm_ConstructionWidth_db();

        public string ConstructionWidth { get; set; }
    }
}
