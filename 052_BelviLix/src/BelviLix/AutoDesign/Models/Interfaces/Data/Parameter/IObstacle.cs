/*
 * An obstacle: geometry, Id and Description from its bases, plus an ObstacleType.
 */
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Parameter
{
    public interface IObstacle : ISpaceObjectBase, ILabeledObjectBase
    {
        ObstacleType Type { get; }
    }
}
