/*
 * A result model carrying metadata, zero or more routing solutions, an error and validation
 * errors, plus the inherited Id.
 */
using System.Collections.Generic;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Interfaces
{
    public interface IMADResult : IMADModel
    {
        IResultMetaData MetaData { get; }
        IEnumerable<IRoutingSolution> Solutions { get; }
        IError Error { get; }
        IEnumerable<IValidationError> ValidationErrors { get; }
    }
}
