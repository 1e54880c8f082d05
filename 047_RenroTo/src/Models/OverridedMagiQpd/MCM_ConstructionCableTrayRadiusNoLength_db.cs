// Name holder of the attribute ConstructionCableTrayRadiusNoLength: CommonUtils.GetName(MCM_ConstructionCableTrayRadiusNoLength_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MCM_ConstructionCableTrayRadiusNoLength_db
    {
        public static readonly MCM_ConstructionCableTrayRadiusNoLength_db Key = new MCM_ConstructionCableTrayRadiusNoLength_db();

        public string ConstructionCableTrayRadiusNoLength { get; set; }
    }
}
