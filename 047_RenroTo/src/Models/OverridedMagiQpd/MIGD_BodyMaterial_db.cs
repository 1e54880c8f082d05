// Name holder of the attribute BodyMaterial: CommonUtils.GetName(MIGD_BodyMaterial_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MIGD_BodyMaterial_db
    {
        public static readonly MIGD_BodyMaterial_db Key = new MIGD_BodyMaterial_db();

        public string BodyMaterial { get; set; }
    }
}
