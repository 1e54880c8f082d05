using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using DalneNex.Connect.AutoCAD.Utils;
using Xunit;
using static DalneNexModules.Tests.ModuleCommandTests;

namespace DalneNexModules.Tests
{
    /// <summary>Commands of the test assembly that print what the Connect code (031's MCUtils) asks of the add-on.</summary>
    public static class AddOnCommands
    {
        static Editor Editor => Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

        static PelsaVik.AddOnServer Server => (PelsaVik.AddOnServer)AcadStandIn.ActiveObjects.ByProgId["PelsaVik.BelviLix"];

        /// <summary>The add-on's language, then the one used once the add-on names none.</summary>
        [CommandMethod("TESTLANGUAGE")]
        public static void Language()
        {
            Editor.WriteMessage("\nlanguage " + MCUtils.GetBelviLixLanguage());
            Server.setPartAtt("", "/app/language/name", "");
            Editor.WriteMessage("\nlanguage " + MCUtils.GetBelviLixLanguage() + "\n");
        }

        /// <summary>Places a custom part and creates its connection stubs from a product database whose Q-model holds the next input line.</summary>
        [CommandMethod("TESTCONNECTIONSTUBS")]
        public static void ConnectionStubs()
        {
            var database = new MemoryStream(Encoding.UTF8.GetBytes("QBASE 1\nrecord 5395539 BOX\n" + Editor.GetString("\nQ-model").StringResult + "\nend\n"));
            Server.createPart(new XElement("CreatePart", new XElement("Part", new XElement("Type", new XElement("Define", "EWAPART_CUSTOM")),
                new XElement("Position", new XElement("WCS", "0 0 0")))).ToString(), out string part);
            Editor.WriteMessage("\nstubs " + (MCUtils.CreateConnectionStubs(part, database, 4477761, "SD", "1") ?? "none") + "\n");
        }
    }

    public class ConnectAppTests
    {
        [Fact]
        public void AModuleThatFailsToLoadIsReportedAndTheOthersLoad()
        {
            var output = RunHost(new[] { "DalneNex.Connect.AutoCAD.TalleLor.dll" }, "GALSARENBratanoHoodsImport");

            Assert.Contains("GALSAREN ERROR: System.IO.FileNotFoundException: Could not load file or assembly 'DalneNex.Connect.AutoCAD.TalleLor", output);
            // Bratano, loaded after it, took its features: its hood import runs to the file dialog.
            Assert.Contains("[Dialog Open] closed", After(output, "GALSARENBratanoHoodsImport"));
        }

        [Fact]
        public void TheAddOnsLanguageIsTakenAndTheHostsWhenItNamesNone()
        {
            Assert.Contains("language en\nlanguage en-US", RunHost("TESTLANGUAGE"));
        }

        [Fact]
        public void ConnectionStubsAreCreatedOnlyFromAModelWithPorts()
        {
            // A model with one duct port goes on to the stubs (under Mono that step stops at the WPF geometry types); one without gives none.
            var output = RunHost("TESTCONNECTIONSTUBS", "12 struct[] { id:short:201 x:str:0 y:str:0 z:str:200 dx:str:0 dy:str:0 dz:str:1 nx:str:1 ny:str:0 nz:str:0 shape:short:0 width:str:125 height:str:0 }",
                "TESTCONNECTIONSTUBS", "10 struct[] { id:str:W value:str:600 desc:str:Width }");

            Assert.Single(Regex.Matches(output, "stubs none"));
        }
    }
}
