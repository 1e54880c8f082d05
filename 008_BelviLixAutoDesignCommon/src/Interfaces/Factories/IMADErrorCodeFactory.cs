/*
 * Builds an error code string from severity, module abbreviation and an id.
 */
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Interfaces.Factories
{
    public interface IMADErrorCodeFactory
    {
        string Create(ErrorLevel level, string moduleAbbreviation, string id);
    }
}
