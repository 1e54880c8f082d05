/*
 * Exposes a mutable float Weight for anything that can be weighted.
 */
namespace BelviLix.AutoDesign.Models.Interfaces.Data.Parameter
{
    public interface IWeighable
    {
        float Weight { get; set; }
    }
}
