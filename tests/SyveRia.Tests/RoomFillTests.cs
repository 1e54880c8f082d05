using System.Collections.Generic;
using System.Linq;
using Castle.Facilities.TypedFactory;
using Castle.Windsor;
using MathNet.Spatial.Euclidean;
using SyveRia;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using Xunit;

namespace SyveRia.Tests
{
    public class RoomFillTests
    {
        [Fact]
        public void BranchAndBoundFillsASmallRoomGridFromTheEntryCell()
        {
            var container = new WindsorContainer().AddFacility<TypedFactoryFacility>();
            SyveRiaModule.Container = container;
            container.Install(new ModuleInsteller(false));

            // A 4 x 3 room of 200 mm cells; the cells on the border lie next to the walls.
            const int width = 4, height = 3;
            var cells = Enumerable.Range(0, width).SelectMany(x => Enumerable.Range(0, height).Select(y => new Int2(x, y))).ToList();
            var wallCells = new HashSet<Int2>(cells.Where(c => c.X == 0 || c.Y == 0 || c.X == width - 1 || c.Y == height - 1));
            var room = new Polygon2D(new Point2D(-100, -100), new Point2D(700, -100), new Point2D(700, 500), new Point2D(-100, 500));
            var grid = new TravelingSalesManGrid2D(room.Edges.ToList(), width, height, new HashSet<Int2>(), wallCells,
                new Int2(1, 0), new Int2(0, 0), Point2D.Origin, Point2D.Origin, 200, new HashSet<Int2>(), new HashSet<Int2>(),
                cells.ToDictionary(c => c, c => 0.04), new HashSet<Int2>(), null, null, new HashSet<Int2>(), 0)
            {
                EnteringPoint = new Point2D(-100, 0),
            };

            var algorithm = container.Resolve<IHamiltonianBbAlgorithmFactory>().CreateBbAlgorithm(new RoutingParameters(),
                new UserParameters { MaxSearchTimeMS = 2000, MaxTimeOutMS = 5000 }, grid, true, 1, 1, 0.4, false, false, true, false);
            var points = new List<Int2> { grid.EnteringPointCell, grid.StartPointCell }.Concat(cells.Except(new[] { grid.EnteringPointCell, grid.StartPointCell })).ToList();

            var routes = algorithm.HamiltonianBbCrossAndReturn(points, 2, true);

            Assert.NotEmpty(routes);
            var path = routes.First().path;
            Assert.Equal(grid.EnteringPointCell, path.First());
            // The fill passes every cell of the room once.
            Assert.Equal(cells.Count, path.Distinct().Count());
            // Every step goes to one of the four cells beside the last one.
            Assert.All(path.Zip(path.Skip(1), (a, b) => System.Math.Abs(a.X - b.X) + System.Math.Abs(a.Y - b.Y)), step => Assert.Equal(1, step));
        }
    }
}
