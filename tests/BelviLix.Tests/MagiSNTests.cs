using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>Reports a BelviLix command to MagiSN's telemetry, as its command hook would.</summary>
    public static class ReportCommand
    {
        [CommandMethod("TESTREPORTCOMMAND")]
        public static void Report() => MagiSN.Globals.Telemetry.AddCommand("MAGIINSPROD");
    }

    public class MagiSNTests
    {
        [Fact]
        public void AddCommandRecordsTheCommandWithItsApplication()
        {
            // The telemetry client sends its events when the host ends; without a server address it traces them.
            var output = Host.Run(new[] { "PelsaVik.dll", "MagiSN.dll", "BelviLix.Tests.dll" }, "TESTREPORTCOMMAND");

            Assert.DoesNotContain("Initialize of MagiSN.Main failed", output);
            Assert.Matches("\"name\":\"MCACACommand\".*\"AppName\":\"HPV\",\"AcadName\":\"AutoCAD 2021\".*\"MarketArea\":\"Finland\".*\"CommandName\":\"MAGIINSPROD\",\"Description\":\"Insert a product from a product database\"", output);
        }
    }
}
