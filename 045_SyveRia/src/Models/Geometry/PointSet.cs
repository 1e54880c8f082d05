using System;
using System.Collections.Generic;

namespace SyveRia.Models.Geometry
{
    /// <inheritdoc />
    public class PointSet : IEquatable<PointSet>, IEquatable<ProxyPoint>
    {
        /// <inheritdoc />
        public PointSet(ProxyPoint primaryPt)
        {
            // PrimaryPoint is the identity of the set for equality and hashing, so it may never be
            // null.
            if (primaryPt == null) throw new ArgumentNullException(nameof(primaryPt));
            PrimaryPoint = primaryPt;
            SecondaryPoints = new List<ProxyPoint>();
        }

        #region PrimaryPoint

        /// <summary>
        /// The primary point.
        /// </summary>
        public ProxyPoint PrimaryPoint { get; }

        #endregion

        #region SecondaryPoints
        
        /// <summary>
        /// A list of secondary points.
        /// </summary>
        public List<ProxyPoint> SecondaryPoints { get; }

        #endregion


        /// <summary>
        /// Gets all points in a new list with the <see cref="PrimaryPoint"/> as the first element.
        /// </summary>
        /// <returns>A new list.</returns>
        public List<ProxyPoint> GetAllPoints()
        {
            // The primary point is always at index 0 so callers can treat the first element as the
            // anchor.
            List<ProxyPoint> lst = new List<ProxyPoint>() { PrimaryPoint };
            lst.AddRange(SecondaryPoints);
            return lst;
        }

        /// <inheritdoc />
        public bool Equals(PointSet other)
        {
            // Two sets are equal when their primary points are equal; secondary points are
            // ignored.
            if (other?.PrimaryPoint == null) return false;
            return Equals(other.PrimaryPoint);
        }

        /// <inheritdoc />
        public bool Equals(ProxyPoint other)
        {
            if (other == null) return false;
            // Compares through ProxyPoint.Equals, so coordinates match within AlmostEqual
            // tolerance rather than exactly.
            return other.Equals(PrimaryPoint);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if(obj is ProxyPoint p) return Equals(p);
            if (obj is PointSet set) return Equals(set);
            // Any other type falls back to reference equality.
            return base.Equals(obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hash follows the primary point so a set and its primary ProxyPoint hash alike,
            // matching Equals.
            return PrimaryPoint?.GetHashCode() ?? base.GetHashCode();
        }
    }
}
