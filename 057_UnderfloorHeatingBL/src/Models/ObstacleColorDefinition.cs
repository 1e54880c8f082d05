/*
 * Pairs a display colour with an opacity stored as a whole percentage, default 25, read as a 0 to
 * 1 fraction.
 */
using System.Drawing;

namespace UnderfloorHeating.BL.Models
{
    public class ObstacleColorDefinition
    {
        public Color Color { get; set; }

        public double Opacity => OpacityPercentage / 100.0;

        public int OpacityPercentage { get; set; } = 25;
    }
}
