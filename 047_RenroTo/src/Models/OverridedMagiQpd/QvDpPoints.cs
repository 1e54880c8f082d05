// The model's record QvDpPoints over its database record CQvDpPoints.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QvDpPoints : CQvDpPoints
    {
    }
}
