// The model's record DpCurve over its database record CDpCurve.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class DpCurve : CDpCurve
    {
    }
}
