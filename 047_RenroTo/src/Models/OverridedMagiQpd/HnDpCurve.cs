// The model's record HnDpCurve over its database record CHnDpCurve.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class HnDpCurve : CHnDpCurve
    {
    }
}
