/*
 * One solution: its metadata and the routes it consists of.
 */
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Result
{
    public interface IRoutingSolution
    {
        IRoutingSolutionMetaData MetaData { get; }
        IEnumerable<IRoute> Routes { get; }
    }
}
