// Mirror of the database record CMcrUseKoct.

namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrUseKoct
    {
    }
}
