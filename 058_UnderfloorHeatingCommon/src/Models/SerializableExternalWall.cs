/*
 * Stores a wall as plain start and end points for serialization. The normal is not stored because
 * ExternalWall derives it from the line.
 */
using SyveRia.Models.Geometry;

namespace UnderfloorHeating.Common.Models
{
    public class SerializableExternalWall
    {
        public string Description { get; set; }

        public Point2<double> InnerLineStartPoint { get; set; }
        public Point2<double> InnerLineEndPoint { get; set; }
        public string Id { get; set; }

        /// <summary>
        /// Builds the Line2D from the two stored points in their given order, so the derived
        /// normal's side is preserved.
        /// </summary>
        public ExternalWall ToExternalWall() => new ExternalWall()
        {
            Description = this.Description,
            Id = this.Id,
            InnerLine = new MathNet.Spatial.Euclidean.Line2D(
                new MathNet.Spatial.Euclidean.Point2D(InnerLineStartPoint.X, InnerLineStartPoint.Y),
                new MathNet.Spatial.Euclidean.Point2D(InnerLineEndPoint.X, InnerLineEndPoint.Y)
            )
        };
    }
}
