// Products placed in a space (room), as listed in a product set.
namespace BelviLix.Plugins.Models.Spaces
{
    public class ProductInstance
    {
    }

    public class AirDeviceInstance : ProductInstance
    {
    }

    public class ClimateBeamInstance : ProductInstance
    {
    }
}
