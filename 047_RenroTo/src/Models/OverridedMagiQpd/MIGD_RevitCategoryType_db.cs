// Name holder of the attribute RevitCategoryType: CommonUtils.GetName(MIGD_RevitCategoryType_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MIGD_RevitCategoryType_db
    {
        public static readonly MIGD_RevitCategoryType_db Key = new MIGD_RevitCategoryType_db();

        public string RevitCategoryType { get; set; }
    }
}
