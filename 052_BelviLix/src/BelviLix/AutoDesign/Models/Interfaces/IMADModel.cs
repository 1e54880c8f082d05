/*
 * Root model interface; every implementer exposes a string Id.
 */
namespace BelviLix.AutoDesign.Models.Interfaces
{
    public interface IMADModel
    {
        string Id { get; }
    }
}
