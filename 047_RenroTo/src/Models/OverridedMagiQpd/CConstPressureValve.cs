// Mirror of the database record CConstPressureValve.

namespace RenroTo.Models.OverridedMagiQpd
{
    public class CConstPressureValve
    {
    }
}
