/*
 * A request model: options, the space to design in and parameter metadata, plus the inherited Id.
 */
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;

namespace BelviLix.AutoDesign.Models.Interfaces
{
    public interface IMADParameter : IMADModel
    {
        IOptions Options { get; }
        ISpace Space { get; }
        IParameterMetaData MetaData { get; }
    }
}
