/*
 * The design space: a ColdAreaWidth value together with the rooms, obstacles and terminals it
 * contains.
 */
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Parameter
{
    public interface ISpace
    {
        double ColdAreaWidth { get;  }
        IEnumerable<IRoom> Rooms { get; }
        IEnumerable<IObstacle> Obstacles { get; }
        IEnumerable<ITerminal> Terminals { get; }
    }
}
