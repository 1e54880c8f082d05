// The pump function code kept in the Func field of a pump's HnDeviceDimData.
namespace RenroTo.Models
{
    public enum PumpType : short
    {
        IsFixedPump = 1
    }
}
