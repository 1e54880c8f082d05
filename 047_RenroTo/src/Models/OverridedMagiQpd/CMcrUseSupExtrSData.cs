// Mirror of the database record CMcrUseSupExtrSData.

namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrUseSupExtrSData
    {
    }
}
