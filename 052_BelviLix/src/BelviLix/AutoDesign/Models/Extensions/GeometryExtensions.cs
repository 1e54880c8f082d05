/*
 * Extracts 2D outlines, line segments and 3D bounding boxes from geometry and from space objects,
 * handling extrusion geometry only. Other types throw or yield BoundingBox3.Nill. A box takes its
 * XY extent from the outline vertices and its Z range from ZOffset and Height, then grows by an
 * offset on every side. The width, depth, height and center helpers read its Min and Max corners.
 * The ISpaceObjectBase overloads reach the geometry through the object and delegate to the
 * geometry overloads.
 */
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using System;
using System.Collections.Generic;
using System.Linq;

using I_IBoundingBox3 = BelviLix.AutoDesign.Models.Interfaces.Data.Numerics.IBoundingBox3;
using I_IExtrusionGeometryData = BelviLix.AutoDesign.Models.Interfaces.Data.Numerics.IExtrusionGeometryData;
using I_IGeometry = BelviLix.AutoDesign.Models.Interfaces.Data.Numerics.IGeometry;
using I_IPolygon2 = BelviLix.AutoDesign.Models.Interfaces.Data.Numerics.IPolygon2;
using I_IVector2 = BelviLix.AutoDesign.Models.Interfaces.Data.Numerics.IVector2;
using I_IVector3 = BelviLix.AutoDesign.Models.Interfaces.Data.Numerics.IVector3;

namespace BelviLix.AutoDesign.Models.Extensions
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// Extrusions yield the outline's segments. None throws ArgumentException, point cloud,
        /// voxel and mesh throw NotImplementedException, and unknown values throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static List<LineSegment2> GetLines2(this Geometry geometry)
        {
            switch (geometry.Type)
            {
                case Enums.GeometryType.None:
                    throw new ArgumentException("Geometry type undefined.");
                case Enums.GeometryType.Extrusion:
                    return geometry.ExtrusionData.Outline.GetLineSegments();
                case Enums.GeometryType.PointCloud:
                case Enums.GeometryType.Voxel:
                case Enums.GeometryType.Mesh:
                    throw new NotImplementedException($"Getting lines support has not been implemented for geometry type '{geometry.Type}'.");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Note! Outline must have at least one vertex set or BoundingBox.Nill is returned.
        /// </summary>
        public static I_IBoundingBox3 GetBoundingBox(this I_IExtrusionGeometryData geomData, double offset = 0)
        {
            var outline = geomData?.Outline;
            // Null data, a null outline, null vertices or an empty vertex list all give Nill.
            if (outline == null || !(outline.Vertices?.Any() ?? false)) {
                return BoundingBox3.Nill;
            }
            // Seeding from the first vertex means the loop only widens the range, and Z never
            // comes from the vertices. Vertices (0,0) and (4,2) with ZOffset 1, Height 3 and
            // offset 0.5 give Min (-0.5,-0.5,0.5) and Max (4.5,2.5,4.5).
            var minX = outline.Vertices.ElementAt(0).X;
            var minY = outline.Vertices.ElementAt(0).Y;
            var minZ = geomData.ZOffset;
            var maxX = minX;
            var maxY = minY;
            var maxZ = geomData.ZOffset + geomData.Height;
            outline.Vertices.ToList().ForEach(pt => {
                if (pt.X < minX) minX = pt.X;
                if (pt.Y < minY) minY = pt.Y;
                if (pt.X > maxX) maxX = pt.X;
                if (pt.Y > maxY) maxY = pt.Y;
            });

            // Offset
            minX -= offset;
            // A negative offset shrinks the box and can leave Min above Max.
            minY -= offset;
            minZ -= offset;
            maxX += offset;
            maxY += offset;
            maxZ += offset;
            
            return new BoundingBox3(
                new Vector3(minX, minY, minZ),
                new Vector3(maxX, maxY, maxZ));
        }

        public static double GetWidth(this I_IBoundingBox3 bb)
        {
            return bb.Max.X - bb.Min.X;
        }

        public static double GetDepth(this I_IBoundingBox3 bb)
        {
            return bb.Max.Y - bb.Min.Y;
        }

        public static double GetHeight(this I_IBoundingBox3 bb)
        {
            return bb.Max.Z - bb.Min.Z;
        }

        public static I_IVector3 GetCenterPoint(this I_IBoundingBox3 bb)
        {
            var xHalf = bb.GetWidth() / 2;
            var yHalf = bb.GetDepth() / 2;
            var zHalf = bb.GetHeight() / 2;
            // Half the extent added to Min gives the midpoint, so Min (0,0,0) and Max (4,2,6) give
            // (2,1,3).
            return new Vector3(bb.Min.X + xHalf, bb.Min.Y + yHalf, bb.Min.Z + zHalf);
        }

        public static I_IPolygon2 GetOutline(this I_IGeometry geom)
        {
            // Throws unless the type is Extrusion and the data really implements the extrusion
            // interface.
            if (geom.Type == Enums.GeometryType.Extrusion)
            {
                if (geom.Data is I_IExtrusionGeometryData egd)
                {
                    return egd.Outline;
                }
            }
            throw new InvalidOperationException("Geometry type (" + geom.Type.ToString("G") + ") not supported");
        }

        public static I_IPolygon2 GetOutline(this ISpaceObjectBase obj)
        {
            return obj.Geometry.GetOutline();
        }

        /// <summary>
        /// The box of the object's extrusion, or BoundingBox.Nill when it has none.
        /// </summary>
        public static I_IBoundingBox3 GetBoundingBox(this ISpaceObjectBase obj, double offset = 0)
        {
            // A missing object or geometry, or non-extrusion data, becomes null through the as
            // cast, and the data overload turns that null into Nill.
            return (obj?.Geometry?.Data as I_IExtrusionGeometryData).GetBoundingBox(offset);
        }

        public static bool IsPointInside(this ISpaceObjectBase obj, I_IVector2 pt)
        {
            // A null point gives false before the outline is read, but a non-extrusion geometry
            // still throws from GetOutline.
            return pt != null && obj.GetOutline().IsPointInside(pt);
        }
    }
}
