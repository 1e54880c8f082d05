// Name holder of the attribute ProductNameExt: CommonUtils.GetName(MIGD_ProductNameExt_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MIGD_ProductNameExt_db
    {
        public static readonly MIGD_ProductNameExt_db Key = new MIGD_ProductNameExt_db();

        public string ProductNameExt { get; set; }
    }
}
