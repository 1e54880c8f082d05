using MathNet.Spatial.Euclidean;
using UnderfloorHeating.BL.Interfaces;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Models.Grid;
using Xunit;

namespace UnderfloorHeating.Tests
{
    /// <summary>
    /// The grids the viewer builds for a room read from a file, through the services its container resolves.
    /// </summary>
    public class RoomGridTests
    {
        private static T Resolve<T>() => UfhHost.Container.Resolve<T>();

        /// <summary>
        /// Reads a room file with the given area points and no obstacles, and builds its cell grid through the
        /// grid builder, as the viewer's window does.
        /// </summary>
        private static BranchAndBoundRouteParameters RoomWithCellGrid(string areaPoints)
        {
            var environment = Resolve<IViewerParameterReader>().ReadParametersFromContent(
                "{\"Obstacles\":[],\"ActiveRoom\":{\"AreaPoints\":[" + areaPoints + "]}," +
                "\"RouteStartPoint\":{\"X\":200,\"Y\":200},\"RouteEnteringPoint\":{\"X\":0,\"Y\":200}}");
            var parameters = Resolve<IBranchAndBoundParameterConverter>().GetAllRoutingVariables(environment, null, null);
            parameters.SetGridBuilder(Resolve<ITravelingSalesManGridBuilder>());
            return parameters;
        }

        [Fact]
        public void RoomFileWithoutExternalWallsGetsBothGrids()
        {
            // A room with no external walls: the file lists none, so the list is null.
            var parameters = RoomWithCellGrid("{\"X\":0,\"Y\":0},{\"X\":3600,\"Y\":0},{\"X\":3600,\"Y\":3000},{\"X\":0,\"Y\":3000}");

            // Then the area grid, as the viewer's window does.
            var areaGrid = new AreaGrid2D(Resolve<SyveRia.Interfaces.IRoomGeometryService>(), Resolve<ICellAreaAndInterConnectionsService>());
            areaGrid.BuildGrid(parameters.Room, parameters.Obstacles, parameters.ExternalWalls, parameters.StartPoint, parameters.EnteringPoint, parameters.UserParameters, parameters.RoutingControlParams);

            Assert.Null(parameters.ExternalWalls);
            Assert.NotEmpty(parameters.Grid.GetAvailableCells());
            Assert.NotEmpty(areaGrid.FreeAreaCells);
        }

        [Fact]
        public void CellOutsideAnLShapedRoomHasNoArea()
        {
            // The room's top right quarter (x over 1800, y over 1500) is not part of it.
            var grid = RoomWithCellGrid("{\"X\":0,\"Y\":0},{\"X\":3600,\"Y\":0},{\"X\":3600,\"Y\":1500},{\"X\":1800,\"Y\":1500},{\"X\":1800,\"Y\":3000},{\"X\":0,\"Y\":3000}").Grid;
            var outside = grid.GetGridPointFromAbsolute(new Point2D(2700, 2250));
            Assert.True(grid.CellAreas.ContainsKey(outside));
            Assert.Equal(0, grid.CellAreas[outside]);
        }
    }
}
