// The model's record CnDeviceDimData over its database record CCnDeviceDimData.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class CnDeviceDimData : CCnDeviceDimData
    {
    }
}
