/*
 * A pipe turn stored by its two end points and its incoming and outgoing direction vectors. Every
 * constructor ends in the first one, and unit-vector arguments are converted by ToVector3D on the
 * way, so both directions are kept as plain vectors.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;

namespace SyveRia.Models.Piping
{
    /// <summary>
    /// A bend where the pipe turns from one direction into another.
    /// </summary>
    public class PipeBend : IPipeworkPart
    {
        public PipeBend(Point3<double> startPoint, Vector3D inDir, Point3<double> endPoint, Vector3D outDir)
        {
            StartPoint = startPoint;
            InDir = inDir;
            EndPoint = endPoint;
            OutDir = outDir;
        }

        public PipeBend(Point3<double> startPoint, UnitVector3D inDir, Point3<double> endPoint, UnitVector3D outDir)
            : this(startPoint, inDir.ToVector3D(), endPoint, outDir.ToVector3D())
        {
        }

        /// <summary>
        /// Only the incoming direction is a unit vector here; the outgoing vector is stored as
        /// given, with its length.
        /// </summary>
        public PipeBend(Point3<double> startPoint, UnitVector3D inDir, Point3<double> endPoint, Vector3D outDir)
            : this(startPoint, inDir.ToVector3D(), endPoint, outDir)
        {
        }

        /// <summary>
        /// The end points can be moved after construction; the directions cannot.
        /// </summary>
        public Point3<double> StartPoint { get; set; }
        public Point3<double> EndPoint { get; set; }
        public Vector3D InDir { get; }
        public Vector3D OutDir { get; }

        /// <summary>The direction the pipe leaves the bend in.</summary>
        public UnitVector3D Direction => OutDir.Normalize();
        public PipeworkPartType Type => PipeworkPartType.Bend;
    }
}
