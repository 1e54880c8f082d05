/*
 * Models a wall by its inner line, together with a derived normal and a test for whether two walls
 * touch at their ends.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Euclidean;
using SyveRia.Models.Geometry;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace UnderfloorHeating.Common.Models
{
    public class ExternalWall
    {
        #region Public Properties

        public string Description { get; set; }

        public Line2D InnerLine { get; set; }

        public Vector2D Normal
        {
            // Crosses the line direction with the Z axis. For the direction (1,0) this gives
            // (0,-1), which is the right-hand side when looking along the line.
            get
            {
                var v = new Vector3D(InnerLine.Direction.X, InnerLine.Direction.Y, 0);
                var n = v.CrossProduct(UnitVector3D.ZAxis).Normalize();

                return new Vector2D(n.X, n.Y);
            }
        }

        public string Id { get; set; }

        #endregion

        #region Public Methods

        // Проверка, соединены ли две стены концами своих InnerLine
        public bool IsConnectedWith(ExternalWall otherWall, double tolerance = 100)
        {
            var d1 = this.InnerLine.EndPoint.DistanceTo(otherWall.InnerLine.StartPoint);
            var d2 = this.InnerLine.EndPoint.DistanceTo(otherWall.InnerLine.EndPoint);
            var d3 = this.InnerLine.StartPoint.DistanceTo(otherWall.InnerLine.StartPoint);
            var d4 = this.InnerLine.StartPoint.DistanceTo(otherWall.InnerLine.EndPoint);
            return d1 <= tolerance || d2 <= tolerance || d3 <= tolerance || d4 <= tolerance;
        }

        #endregion
    }
}
