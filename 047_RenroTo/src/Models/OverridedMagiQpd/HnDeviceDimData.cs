// The model's record HnDeviceDimData over its database record CHnDeviceDimData.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class HnDeviceDimData : CHnDeviceDimData
    {
    }
}
