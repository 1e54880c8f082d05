// Name holder of the attribute ProductName: CommonUtils.GetName(MIGD_ProductName_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MIGD_ProductName_db
    {
        public static readonly MIGD_ProductName_db Key = new MIGD_ProductName_db();

        public string ProductName { get; set; }
    }
}
