/*
 * Describes a manifold as a box with a centre Position and a Size. It caps how many circuits it
 * takes, and places each circuit's supply and return connection points along one side of the box.
 */
using SyveRia.Extensions;
using SyveRia.Models.Geometry;

namespace UnderfloorHeating.BL.Models
{
    public class Manifold
    {
        public string Code { get; set; }

        public string Id { get; set; }

        public Point3<double> Position { get; set; }

        public double RotationAngleDeg { get; set; }

        public Point3<double> Size { get; set; }

        private int _maxCircuits = 12;

        public int MaxCircuits
        {
            get => _maxCircuits;
            set
            {
                // Values below 2 throw and leave the previous value in place, which defaults to
                // 12.
                if (value < 2)
                {
                    throw new System.ArgumentOutOfRangeException($"Invalid nr of circuits {value}");
                }

                _maxCircuits = value;
            }
        }

        public Point3<double> GetCircuitConnectionPoint(int index, bool isSupply)
        {
            // Works only when RotationAngleDeg is near zero, because the offsets below are added
            // along the world axes.
            if (!RotationAngleDeg.NearlyEquals(0))
            {
                throw new System.InvalidOperationException("No support for rotation angles yet, use matrix");
            }

            // Point for index i sits 50 units further along X, starting from the box's minimum X
            // edge. Example: Position.X 1000, Size.X 400, index 2 gives 1000 - 200 + 100 = 900.
            var x = Position.X - Size.X / 2 + index * 50; //assuming at the side
            // Supply points sit 50 above the centre in Y and return points 50 below, so a pair of
            // points is 100 apart.
            var y = Position.Y + (isSupply ? 50 : -50);
            var z = Position.Z - Size.Z / 2;

            return new Point3<double>(x, y, z);
        }
    }
}
