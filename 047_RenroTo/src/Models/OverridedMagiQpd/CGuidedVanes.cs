// Mirror of the database record CGuidedVanes.

namespace RenroTo.Models.OverridedMagiQpd
{
    public class CGuidedVanes
    {
    }
}
