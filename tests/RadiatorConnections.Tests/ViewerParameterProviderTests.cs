/*
 * Checks the viewer parameter provider, resolved from the UI module's container with the JSON path
 * as a named argument. The demo file must be read into route viewer parameters, with radiators,
 * rooms, the start point and one obstacle, while a blank or missing path must give null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Castle.MicroKernel;
using RadiatorConnections.UI.Installers;
using RadiatorConnections.UI.Interfaces;
using RadiatorConnections.UI.Models;
using Xunit;

namespace RadiatorConnections.Tests
{
    public class ViewerParameterProviderTests
    {
        // As the program starts: the module's container gives the provider for the JSON path.
        private static IViewerParameterProvider Provider(string jsonPath)
        {
            // Initialize runs before the container is used, and each test calls it again through
            // this helper.
            Module.Initialize();
            // Windsor matches a named argument to the constructor parameter of the same name, so
            // the key must stay "jsonPath".
            return Module.Container.Resolve<IViewerParameterProvider>(
                Arguments.FromNamed(new Dictionary<string, object> { { "jsonPath", jsonPath } }));
        }

        [Fact]
        public void DemoFileIsReadIntoTheViewerParameters()
        {
            var provider = Provider(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "rc_demo.json"));

            var parameters = provider.GetParameters() as RadiatorConnectionsRouteViewerParameters;

            Assert.NotNull(parameters);
            var radiators = parameters.Parameters.Radiators.ToList();
            Assert.Equal(new[] { "R1", "R2" }, radiators.Select(r => r.UserCode));
            Assert.Equal(1050, radiators[0].SupplyConnection.Position.X);
            Assert.Equal(new Dictionary<string, int> { { "Living", 0 }, { "Bedroom", 0 } }, parameters.RoomOrderWeights);
            Assert.Equal(4, parameters.Parameters.Space.Rooms.First().AreaPoints.Length);
            Assert.Equal(3700, parameters.Parameters.Options.StartPoint.Y);
            var column = parameters.Parameters.Space.Obstacles.Single();
            Assert.Equal(4, column.Polygon2D.Vertices.Count());
            Assert.Equal(-200, column.LoZ);
        }

        [Fact]
        public void BlankOrMissingPathGivesNoParameters()
        {
            // A path of one space and a file that does not exist must each give null rather than
            // throw.
            Assert.Null(Provider(" ").GetParameters());
            Assert.Null(Provider(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "missing.json")).GetParameters());
        }
    }
}
