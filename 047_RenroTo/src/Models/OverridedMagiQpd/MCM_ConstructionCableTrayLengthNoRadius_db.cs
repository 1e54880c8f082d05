// Name holder of the attribute ConstructionCableTrayLengthNoRadius: CommonUtils.GetName(MCM_ConstructionCableTrayLengthNoRadius_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MCM_ConstructionCableTrayLengthNoRadius_db
    {
        public static readonly MCM_ConstructionCableTrayLengthNoRadius_db Key = new MCM_ConstructionCableTrayLengthNoRadius_db();

        public string ConstructionCableTrayLengthNoRadius { get; set; }
    }
}
