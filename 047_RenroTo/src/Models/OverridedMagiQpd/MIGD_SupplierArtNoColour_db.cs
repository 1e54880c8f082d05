// Name holder of the attribute SupplierArtNoColour: CommonUtils.GetName(MIGD_SupplierArtNoColour_db.Key) gives its MC name, as an anonymous object does.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class MIGD_SupplierArtNoColour_db
    {
        public static readonly MIGD_SupplierArtNoColour_db Key = new MIGD_SupplierArtNoColour_db();

        public string SupplierArtNoColour { get; set; }
    }
}
