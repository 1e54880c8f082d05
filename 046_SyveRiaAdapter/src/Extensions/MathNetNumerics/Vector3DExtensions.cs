/*
 * Converts MathNet spatial vectors, 2D and 3D, into the model library's Vector2 and Vector3; the
 * route-segment builders use these for directions.
 */
namespace SyveRia.Adapter.Extensions.MathNetNumerics;

using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Result;
using MathNet.Spatial.Euclidean;

public static class Vector3DExtensions
{
    public static Vector2 ToMAD(this Vector2D point)
    {
        return new Vector2(point.X, point.Y);
    }

    public static Vector3 ToMAD(this Vector3D point)
    {
        return new Vector3(point.X, point.Y, point.Z);
    }
}
