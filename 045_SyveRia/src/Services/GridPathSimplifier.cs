namespace SyveRia.Services
{
    using SyveRia.Interfaces;
    using SyveRia.Models.Geometry;
    using System.Collections.Generic;
    using System.Linq;

    public class GridPathSimplifier : IGridPathSimplifier
    {
        private readonly IGridGeometryService _gridGeometryService;

        public GridPathSimplifier(IGridGeometryService gridGeometryService)
        {
            _gridGeometryService = gridGeometryService;
        }

        /// <summary>
        /// Keeps the first point, each turning point and the last point. Routes shorter than 3
        /// points are returned as they are, including null.
        /// </summary>
        public List<Int2> SimplifyRoute(List<Int2> route)
        {
            if ((route?.Count ?? 0) < 3)
            {
                return route;
            }

            var simplifiedRoute = new List<Int2>
                {
                    route.First()
                };

            var currentDir = _gridGeometryService.GetDirFromPoints(route[0], route[1]);

            for (int i = 2; i < route.Count; i++)
            {
                var isLast = i == route.Count - 1;
                var stepDir = _gridGeometryService.GetDirFromPoints(route[i - 1], route[i]);

                // if the direction changes, the previous cell becomes a turning point
                if (stepDir.X != currentDir.X || stepDir.Y != currentDir.Y)
                {
                    simplifiedRoute.Add(route[i - 1]); // put the turning point to the route
                    currentDir = stepDir;
                }

                // the addition of this cell is crucial to keep the original order
                if (isLast)
                {
                    simplifiedRoute.Add(route[i]);
                }
            }

            return simplifiedRoute;
        }
    }
}
