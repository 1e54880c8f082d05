/*
 * Turns a list of integer grid cells into a simplified route.
 */
using SyveRia.Models.Geometry;
using System.Collections.Generic;

namespace SyveRia.Interfaces
{
    public interface IGridPathSimplifier
    {
        List<Int2> SimplifyRoute(List<Int2> route);
    }
}
