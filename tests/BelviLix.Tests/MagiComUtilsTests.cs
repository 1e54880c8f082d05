using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.MagiCOM;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>A command that places a radiator connection stub through MagiComUtils and prints what it reads back.</summary>
    public static class PlaceStubCommand
    {
        [CommandMethod("TESTPLACESTUB")]
        public static void PlaceStub()
        {
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            string handle = magiCom.CreateConnectionStub(MagiComUtils.ConnectionStub_FunctionalType.Radiator, "", 3, -1, "", 0.0, 0.0, 0.0, 0.0, 1200.0, null, null, null);
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                "\nloaded " + magiCom.IsBelviLixAndProjectLoaded() + ", stub " + handle + ": " + magiCom.GetPartAttribute<string>(handle, "/Part/Function/Name")
                + " system " + magiCom.GetPartAttribute<int>(handle, "/part/system/id") + " qv " + magiCom.GetPartAttribute<double>(handle, "/Part/Qv_Set/ls")
                + " heating " + magiCom.GetPartAttribute<double>(handle, "/Part/P_Heating/W") + " connections " + magiCom.GetNumberOfConnections(handle) + "\n");
        }
    }

    public class MagiComUtilsTests
    {
        [Fact]
        public void PlacesAPartInTheDrawingAndReadsItsAttributesBack()
        {
            var output = Host.Run(new[] { "PelsaVik.dll", "BelviLix.Tests.dll" }, "TESTPLACESTUB");
            // The radiator's flow is raised to its lower limit; its heating power is written as given.
            Assert.Contains("loaded True, stub 1", output);
            Assert.Matches(@"stub (\w+): Radiator system 3 qv 1E-05 heating 1200 connections 0", output);
            Assert.Contains("added   DBText", output);
        }
    }
}
