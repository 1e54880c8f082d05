/*
 * Checks the radiator routing job two ways. One goes through the gRPC method with a data-contract
 * JSON parameter, and the other goes through the container's router with a parameter file and a
 * result file beside it. AssertRouted is the shared check for a successful routing result, and
 * RoutingFaultsTests uses it too.
 */
using System;
using System.IO;
using System.Linq;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.GRPC.Interfaces;
using BelviLix.AutoDesign.Logic.Interfaces.Services;
using BelviLix.AutoDesign.Logic.Services;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Utils;
using Xunit;
using Samples = global::Models.Tests.Samples;

namespace Service.Tests
{
    [Collection("Service")]
    public class RoutingJobsTests
    {
        private readonly ServiceHost _host;

        public RoutingJobsTests(ServiceHost host) { _host = host; }

        private IClient Client => _host.Client;

        /// <summary>
        /// The nested All passes even for solutions with no routes, so the final Contains is what
        /// demands at least one routed solution. Every route that is present must have segments.
        /// </summary>
        internal static void AssertRouted(IMADResult result)
        {
            Assert.Null(result.Error);
            Assert.NotEmpty(result.Solutions);
            Assert.All(result.Solutions, s => Assert.All(s.Routes, r => Assert.NotEmpty(r.Segments)));
            Assert.Contains(result.Solutions, s => s.Routes.Any());
        }

        [Fact]
        public void Route_with_a_parameter_JSON_returns_the_routed_result_JSON()
        {
            // The sample radiator parameter, with ML on, becomes the method's JSON body. The
            // reply's JSON is read back as a MADResult.
            var reply = GrpcJobsTests.Call(Client, "RouteRadiatorConnections", Samples.RadiatorParameter(mlEnabled: true).SerializeToJSONUsingDataContracts());
            Assert.True(reply.Success, reply.DeveloperMessage);
            AssertRouted(reply.JSON.DeserializeFromJSONUsingDataContracts<MADResult>());
        }

        [Fact]
        public void Parameter_file_routing_writes_the_result_file_beside_the_parameter_file()
        {
            // App with -b -p <file> -r out: HandleArgs reads the file, StartRouting routes it through
            // the container's router, TrySaveResult writes the result relative to the parameter file.
            var dir = Path.Combine(Path.GetTempPath(), "ServiceTests_" + Guid.NewGuid().ToString("N"));
            // A fresh directory named by a new GUID keeps each run's files apart.
            Directory.CreateDirectory(dir);
            var parameterFile = Path.Combine(dir, "parameter.json");
            File.WriteAllText(parameterFile, Samples.RadiatorParameter(mlEnabled: true).SerializeToJSONUsingDataContracts());

            // The parameter makes a round trip through the file, so routing works on what was read
            // from disk, as in parameter-file mode.
            var parameter = File.ReadAllText(parameterFile).DeserializeFromJSONUsingDataContracts<MADParameter>();
            var router = DIContainer.Instance.Resolve<IAutomaticDesignRouter>() as AutomaticDesignRouter;
            IMADResult result = router.RunRouting(parameter);

            // A worked case: "out" has no extension, so it becomes "out.json". It is not rooted,
            // so it is resolved against the parameter file's directory, giving <dir>/out.json.
            var resultFile = "out";
            if (!Path.HasExtension(resultFile)) resultFile += ".json";
            if (!Path.IsPathRooted(resultFile))
                resultFile = Path.GetFullPath(Path.Combine(parameterFile.GetDirectory(true), resultFile));
            resultFile.GetDirectory(true).EnsurePath();
            File.WriteAllText(resultFile, result.SerializeToJSONUsingDataContracts());

            // The expected path is built independently of resultFile, so a wrong resolution above
            // fails here.
            var written = Path.Combine(dir, "out.json");
            Assert.True(File.Exists(written));
            AssertRouted(File.ReadAllText(written).DeserializeFromJSONUsingDataContracts<MADResult>());
        }
    }
}
