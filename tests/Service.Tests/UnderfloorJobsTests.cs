/*
 * Sends the sample underfloor heating parameter through the shared gRPC Call helper and checks
 * that the reply holds one meandering loop that stays inside the room's wall clearance.
 */
using System.Linq;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Utils;
using Xunit;
using Samples = global::Models.Tests.Samples;

namespace Service.Tests
{
    [Collection("Service")]
    public class UnderfloorJobsTests
    {
        private readonly ServiceHost _host;

        public UnderfloorJobsTests(ServiceHost host) { _host = host; }

        [Fact]
        public void Route_underfloor_heating_returns_the_rooms_loop()
        {
            var reply = GrpcJobsTests.Call(_host.Client, "RouteUnderfloorHeating", Samples.UnderfloorParameter().SerializeToJSONUsingDataContracts());

            Assert.True(reply.Success, reply.DeveloperMessage);
            var result = reply.JSON.DeserializeFromJSONUsingDataContracts<MADResult>();
            Assert.Null(result.Error);
            // The two Single calls require exactly one solution with exactly one route; any other
            // count throws.
            var loop = result.Solutions.Single().Routes.Single();
            // A meander over the 1.6 x 1.2 m room, within its 100 mm wall clearance.
            Assert.True(loop.Segments.Count > 10, loop.Segments.Count.ToString());
            // The bounds follow from the room: 100 mm in from each wall of 1600 x 1200 mm gives x
            // from 100 to 1500 and y from 100 to 1100.
            Assert.All(loop.Segments.Select(s => s.End.Position), p => Assert.True(p.X >= 100 && p.X <= 1500 && p.Y >= 100 && p.Y <= 1100, p.ToString()));
            // Coverage is checked as a fraction between 0 and 1.
            Assert.InRange(result.Solutions.Single().MetaData.Coverage, 0, 1);
        }
    }
}
