// Mirror of the database record McrQMDParamsMapping (a struct attribute of the product database).
namespace RenroTo.Models.OverridedMagiQpd
{
    public class McrQMDParamsMapping
    {
        public byte[] DimensionType;
        public byte[] QmdLabel;
    }
}
