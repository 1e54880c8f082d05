// Name holder of the attribute ConstructionHeight: CommonUtils.GetName(Mcm_ConstructionHeight_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class Mcm_ConstructionHeight_db
    {
        public static readonly Mcm_ConstructionHeight_db Key = new Mcm_ConstructionHeight_db();

        public string ConstructionHeight { get; set; }
    }
}
