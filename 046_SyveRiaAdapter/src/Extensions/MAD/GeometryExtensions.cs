/*
 * Reads the position, outline and extent of a geometry, and every method switches on the geometry
 * type in the same way. Extrusions supply real values from their extrusion data. BREP geometry
 * yields neutral results: zero, an empty array, null or a pair of nulls. Mesh, point cloud and
 * curve geometry throw NotSupportedException. GetCenterPoint builds on the bounding box that
 * GetSizeAndOffset returns.
 */
using System;
using System.Linq;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using MathNet.Spatial.Euclidean;
using Point2 = SyveRia.Models.Geometry.Point2<double>;
using Point3 = SyveRia.Models.Geometry.Point3<double>;

namespace SyveRia.Adapter.Extensions.MAD;

public static class GeometryExtensions
{
    /// <summary>
    /// Returns the extrusion's base elevation, ZOffset. For an extrusion, the data must implement
    /// IExtrusionGeometryData, since the as cast otherwise yields null.
    /// </summary>
    public static double GetZ(this IGeometry geometry)
    {
        switch (geometry.Type)
        {
            case GeometryType.BrepData:
                return 0.0;
            case GeometryType.Extrusion:
            {
                var extrusionData = geometry.Data as IExtrusionGeometryData;
                return extrusionData.ZOffset;
            }
            case GeometryType.Mesh:
            case GeometryType.PointCloud:
            case GeometryType.CurveData:
                throw new NotSupportedException();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public static Point2[] GetAreaPoints(this IGeometry geometry)
    {
        switch (geometry.Type)
        {
            case GeometryType.BrepData:
                return new Point2[0];
            case GeometryType.Extrusion:
                var extrusionData = geometry.Data as IExtrusionGeometryData;
                var vertices = extrusionData.Outline.Vertices?.ToList();
                // An extrusion whose outline has no vertex list returns null, unlike the empty
                // array returned for BREP, so callers need to handle both.
                return vertices == null ? null : vertices.ConvertAll(v => v.ToPoint2()).ToArray();

            case GeometryType.Mesh:
            case GeometryType.PointCloud:
            case GeometryType.CurveData:
                throw new NotSupportedException();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public static double GetHeight(this IGeometry geometry)
    {
        switch (geometry.Type)
        {
            case GeometryType.BrepData:
                return 0.0;
            case GeometryType.Extrusion:
                return (geometry.Data as IExtrusionGeometryData).Height;
            case GeometryType.Mesh:
            case GeometryType.PointCloud:
            case GeometryType.CurveData:
                throw new NotSupportedException();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public static Polygon2D ToPolygon2D(this IGeometry geometry)
    {
        switch (geometry.Type)
        {
            case GeometryType.BrepData:
                return null;
            case GeometryType.Extrusion:
                var extrusionData = geometry.Data as IExtrusionGeometryData;
                // Distinct removes vertices repeated with exactly the same coordinates, so a
                // closed ring A, B, C, A becomes the three-vertex polygon A, B, C.
                return new Polygon2D(extrusionData.Outline.Vertices.ToList().ConvertAll(v => v.ToPoint2D()).Distinct());
            case GeometryType.Mesh:
            case GeometryType.PointCloud:
            case GeometryType.CurveData:
                throw new NotSupportedException();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The size is the axis-aligned extent of the outline plus the extrusion height, and the offset
    /// is its minimum corner at ZOffset. Vertices (0,0), (4,0), (4,2), (0,2) with height 3 and
    /// ZOffset 1 give size (4,2,3) and offset (0,0,1).
    /// </summary>
    public static (Point3 Size, Point3 Offset) GetSizeAndOffset(this IGeometry geometry)
    {
        switch (geometry.Type)
        {
            case GeometryType.BrepData:
                return (null, null);
            case GeometryType.Extrusion:
                var extrusionData = geometry.Data as IExtrusionGeometryData;
                // An outline with no vertices makes Min and Max throw InvalidOperationException.
                var xPoints = extrusionData.Outline.Vertices.ToList().ConvertAll(v => v.X);
                var xMin = xPoints.Min();
                var xMax = xPoints.Max();

                var yPoints = extrusionData.Outline.Vertices.ToList().ConvertAll(v => v.Y);
                var yMin = yPoints.Min();
                var yMax = yPoints.Max();

                return (
                    new Point3(xMax - xMin, yMax - yMin, extrusionData.Height),
                    new Point3(xMin, yMin, extrusionData.ZOffset)
                );

            case GeometryType.Mesh:
            case GeometryType.PointCloud:
            case GeometryType.CurveData:
                throw new NotSupportedException();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Returns the centre of the bounding box, which is the offset plus half the size on each axis.
    /// The example box gives (2,1,2.5), or (2,1,0) with zeroHeight.
    /// </summary>
    public static Point3D GetCenterPoint(this IGeometry geometry, bool zeroHeight = false)
    {
        var (size, offset) = GetSizeAndOffset(geometry);
        
        return new(offset.X + size.X/2, offset.Y + size.Y/2, zeroHeight ? 0.0 : offset.Z + size.Z/2);
    }
    
}
