/*
 * Holds one stretch of a route as parallel lists of indices, angles, grid points, segment vectors,
 * lengths, turn flags and wall distances. The helpers answer shape questions about that stretch:
 * turn direction, right angles, and the grid cell size. The callers must keep the lists aligned
 * and long enough for the indices they ask about.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Spatial.Euclidean;
using UnderfloorHeating.BL.Enums;
using SyveRia.Models.Geometry;

namespace UnderfloorHeating.BL.Models
{
    /// <summary>
    /// A sub-pattern of a primary route, connecting points between divergence and convergence points
    /// </summary>
    internal class RouteSubPattern
    {
        public SubPatternType Type { get; set; }

        public List<int> Indices { get; set; }

        public List<int> Angles { get; set; }

        public List<Int2> Points { get; set; }

        public List<Vector2D> Segments { get; set; }

        public List<double> Lengths { get; set; }

        public List<bool?> Turns { get; set; }

        public List<double> DistancesToWall { get; set; }

        public List<Vector2D> DirectionsToWall { get; set; }

        /// <summary>
        /// Turns is tri-state. TurnTrue and TurnFalse both return false for a null entry, so test
        /// TurnNull to tell "no turn" apart from either direction.
        /// </summary>
        public bool TurnTrue(int i)
        {
            if (Turns[i] != null)
            {
                return Turns[i].Value;
            }

            return false;
        }

        public bool TurnFalse(int i)
        {
            if (Turns[i] != null)
            {
                return !Turns[i].Value;
            }

            return false;
        }

        public bool TurnNull(int i)
        {
            return Turns[i] == null;
        }

        /// <summary>
        /// Returns true when called with no indices. An index outside Angles throws.
        /// </summary>
        public bool MustHave90AngleAt(params int[] indices)
        {
            foreach (var i in indices)
            {
                if (Angles[i] != 90)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Needs at least four angles. A null or empty except checks all four.
        /// </summary>
        public bool First4AnglesAre90Degrees(params int[] except)
        {
            for (int i = 0; i < 4; i++)
            {
                if (except == null || !except.Contains(i))
                {
                    if (Angles[i] != 90)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Calculates the cell size from an L demanding stretch (represents a full pattern)
        /// </summary>
        /// <returns></returns>
        public double GetCellSize()
        {
            double diagonal = Math.Sqrt(2);
            // A whole-number length, to 3 decimals, counts as a straight cell run. Any other
            // length counts as a diagonal, so it is divided by √2 and rounded. Example: lengths
            // 100 and 141.421 give 100 and 100. An empty Segments list makes Max throw.
            var cellSize = Segments.Max(s =>
            {
                var length = s.Length;

                if (length.AlmostEqual((int)length, 3))
                {
                    return length;
                }
                else
                {
                    return Math.Round(length / diagonal);
                }
            });
            return (int)cellSize;
        }
    }
}
