/*
 * A terminal with geometry and labels, its type, and its connection points, each a route point
 * tagged with a ConnectionType.
 */
using System.Collections.Generic;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Parameter
{
    public interface ITerminal : ISpaceObjectBase, ILabeledObjectBase
    {
        IEnumerable<IConnectionPoint> ConnectionPoints { get; }
        TerminalType Type { get; }
    }
}
