namespace UnderfloorHeating.Common.Interfaces
{
    using System.Collections.Generic;
    using MathNet.Spatial.Euclidean;
    using SyveRia.Models;
    using SyveRia.Models.Geometry;
    using UnderfloorHeating.Common.Models;

    /// <summary>
    /// Computes cell area fill factors and links between grid cells for the router.
    /// </summary>
    public interface ICellAreaAndInterConnectionsService
    {
        /// <summary>
        /// Overlap area of polygonPart with polygonMain.
        /// </summary>
        double CalculateIntersectionArea(Polygon2D polygonPart, Polygon2D polygonMain);

        double CalculatePolygonArea(Polygon2D polygon);

        /// <summary>
        /// Calculates inner area cell values as fill factor, inner area cell linking info.
        /// </summary>
        /// <param name="room"> room polygon area points. </param>
        /// <param name="pipeDistance"> Distance between pipes. </param>
        /// <param name="externalWalls"> indices position of external walls at room polygon.Optional parameter just for convex room case. </param>
        /// <param name="coldAreaDistance"> area between just inner area of room where pipe won't be laid to. </param>
        /// <param name="roomDimensionData"> solid volume info. </param>
        /// <param name="outsideCells"> outside cells. </param>
        /// <param name="thickerPipingInUse"> should we increase pipe distance a single underfloor heating pipe. </param>
        /// <param name="nearWallCellPts"> near wall cells with distances. </param>
        /// <param name="externalWallPts"> lastExternal wall cells with distances. </param>
        /// <param name="tickerAreaRatio"> it is area to decide which cells to be included in the route. </param>
        /// <param name="userParameters"> user parameters. </param>
        /// <param name="obstacleCells"> cell holes that we fill as non accessible. </param>
        /// <returns> Returns inner area cell values as fill factor, inner area cell linking info, cell costs, the includedArea ratio for each cell, ask indexes and InnerAreaCell object instances.</returns>
        (Dictionary<Int2, double>, Dictionary<Int2, List<Int2>>, Dictionary<Int2, List<Int2>>, HashSet<Int2>, Dictionary<Int2, InnerAreaCell>, int) CalculateCellAreasAndConnections(
            AutoRouterRoom room,
            double pipeDistance,
            List<ExternalWall> externalWalls,
            double coldAreaDistance,
            RoomDimensionData roomDimensionData,
            HashSet<Int2> outsideCells,
            bool thickerPipingInUse,
            List<(Int2, bool)> obstacleCells,
            HashSet<Int2> nearWallCellPts,
            HashSet<Int2> externalWallPts,
            int tickerAreaRatio,
            UserParameters userParameters);
    }
}
