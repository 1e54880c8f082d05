// Mirror of the database record PressureRange.

namespace RenroTo.Models.OverridedMagiQpd
{
    public class PressureRange
    {
    }
}
