/*
 * Copies the X and Y of an AutoDesign vector into a legacy Point2, a MathNet Point2D or a MathNet
 * Vector2D, so that 2D coordinates can pass between the two models.
 */
using SyveRia.Models.Geometry;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Adapter.Extensions.MAD;

public static class Vector2Extensions
{
    public static Point2<double> ToPoint2(this IVector2 vector)
    {
        return new(vector.X, vector.Y);
    }

    public static Point2D ToPoint2D(this IVector2 vector)
    {
        return new (vector.X, vector.Y);
    }

    public static Vector2D ToVector2D(this IVector2 vector)
    {
        return new(vector.X, vector.Y);
    }
}
