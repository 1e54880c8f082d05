// The model's record AirDeviceDimData over its database record CAirDeviceDimData.
namespace RenroTo.Models.OverridedMagiQpd
{
    public class AirDeviceDimData : CAirDeviceDimData
    {
    }
}
