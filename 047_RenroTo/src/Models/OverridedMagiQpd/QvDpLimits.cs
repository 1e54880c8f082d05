// The model's record QvDpLimits over its database record CQvDpLimits.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class QvDpLimits : CQvDpLimits
    {
    }
}
