// Name holder of the attribute ProductFinishForList: CommonUtils.GetName(MCM_ProductFinishForList_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MCM_ProductFinishForList_db
    {
        public static readonly MCM_ProductFinishForList_db Key = new MCM_ProductFinishForList_db();

        public string ProductFinishForList { get; set; }
    }
}
