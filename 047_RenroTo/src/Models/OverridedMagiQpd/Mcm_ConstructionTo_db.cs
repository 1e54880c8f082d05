// Name holder of the attribute ConstructionTo: CommonUtils.GetName(Mcm_ConstructionTo_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class Mcm_ConstructionTo_db
    {
        public static readonly Mcm_ConstructionTo_db Key = new Mcm_ConstructionTo_db();

        public string ConstructionTo { get; set; }
    }
}
