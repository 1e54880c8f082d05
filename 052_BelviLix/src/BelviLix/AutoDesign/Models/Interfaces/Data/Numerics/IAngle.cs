/*
 * An angle given as a number paired with the unit it is measured in.
 */
using BelviLix.AutoDesign.Models.Enums;

namespace BelviLix.AutoDesign.Models.Interfaces.Data.Numerics
{
    public interface IAngle
    {
        double Value { get; }
        AngleUnits Units { get; }
    }
}
