// The model's record CnDpCurve over its database record CCnDpCurve.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CnDpCurve : CCnDpCurve
    {
    }
}
