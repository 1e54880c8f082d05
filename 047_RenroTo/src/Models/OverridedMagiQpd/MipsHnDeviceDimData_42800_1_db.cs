// Name holder of the attribute HnDeviceDimData: CommonUtils.GetName(MipsHnDeviceDimData_42800_1_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MipsHnDeviceDimData_42800_1_db
    {
        public static readonly MipsHnDeviceDimData_42800_1_db Key = new MipsHnDeviceDimData_42800_1_db();

        public string HnDeviceDimData { get; set; }
    }
}
