// Name holder of the attribute ConstructionCableWidthRange: CommonUtils.GetName(MCM_ConstructionCableWidthRange_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MCM_ConstructionCableWidthRange_db
    {
        public static readonly MCM_ConstructionCableWidthRange_db Key = new MCM_ConstructionCableWidthRange_db();

        public string ConstructionCableWidthRange { get; set; }
    }
}
