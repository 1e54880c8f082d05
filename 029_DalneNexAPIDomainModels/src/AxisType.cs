/*
 * Scale choice for a chart axis, either linear or logarithmic.
 */
namespace DalneNex.API.Domain.Models
{
    public enum AxisType
    {
        Linear = 0,
        Logarithmic = 1
    }
}
