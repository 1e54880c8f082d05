// Tests of the AutoCAD services (023, 025) as VentilationCADApplication composes them, on the AutoCAD host and the add-on
// stand-in. Under Mono they run up to their WPF step: placing needs Point3D, and 022's commands and the xrecords CustomerData
// (with its WPF colours), so the commands call the services the way 022's commands do.
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.CAD.ACAD;
using BelviLix.Plugins.CAD.Ventilation;
using BelviLix.Plugins.Models.Pump;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Tests;
using PelsaVik;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>A customer plug-in's ventilation application, with commands that read the drawing through its services.</summary>
    class DrawingServicesPlugin : VentilationCADApplication
    {
        public DrawingServicesPlugin() : base("Test") { }

        /// <summary>Adds a part as the add-on holds it, with the attributes in the XML.</summary>
        static string Part(string xml)
        {
            ((AddOnServer)AcadStandIn.ActiveObjects.ByProgId["PelsaVik.BelviLix"]).createPart("<CreatePart><Part>" + xml + "</Part></CreatePart>", out string handle);
            return handle;
        }

        /// <summary>Queues the user's answers to the prompts that follow.</summary>
        static void Answer(params string[] answers) => Application.DocumentManager.MdiActiveDocument.SendStringToExecute(string.Join(" ", answers) + "\n", false, false, false);

        static void Print(string text) => Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + text + "\n");

        [CommandMethod("TESTDUCTDATA")]
        public void ReadDucts()
        {
            string pipe = Part("<Type><Define>EWAPART_PIPE</Define></Type>");
            string elbow = Part("<Type><Define>EWAPART_DUCT</Define></Type><System><ID>1</ID></System><Shape><ID>0</ID></Shape><Diameter>250</Diameter><Bend><LDCoefficient>1</LDCoefficient></Bend>");
            string duct = Part("<Type><Define>EWAPART_DUCT</Define></Type><System><ID>1</ID></System><Shape><ID>1</ID></Shape><Width>400</Width><Height>200</Height>"
                + "<qv_sizingflow><ls>150</ls></qv_sizingflow><ptot_sizingflow><pa>85</pa></ptot_sizingflow>");

            // As CommandInsertDuctFan: no bend for a fan, so the pipe and the elbow are refused.
            Answer(pipe, elbow, duct);
            FanDuctData fan = VentilationService.ReadFanDuctData("Test:", false);
            Print("fan duct " + (fan.ElbowDuctUniqueId == null) + " system " + fan.SystemId + " shape " + fan.ShapeId + " " + fan.Width + "x" + fan.Height + " qv " + fan.AirFlow + " pressure " + fan.Pressuredrop_Pa);

            // As CommandInsertSilencer: the elbow is taken, for a bend silencer to replace.
            Answer(elbow);
            DuctData silencer = VentilationService.ReadDuctData("Test");
            Print("silencer duct elbow " + (silencer.ElbowDuctUniqueId == elbow) + " shape " + silencer.ShapeId + " d " + silencer.Diameter);
        }

        [CommandMethod("TESTPUMPDATA")]
        public void ReadPumpPipe()
        {
            string duct = Part("<Type><Define>EWAPART_DUCT</Define><Name>Duct</Name></Type><System><ID>1</ID></System>");
            string pipe = Part("<Type><Name>Pipe/supply</Name></Type><System><ID>3</ID></System><qv_sizingflow><ls>0.4</ls></qv_sizingflow><ptot_sizingflow><pa>12000</pa></ptot_sizingflow>");

            // As CommandInsertPumpProduct, with the heating and cooling systems as the piping systems: the duct is refused.
            Answer(duct, pipe);
            PumpPipeworkData data = PipingService.ReadPumpPipeData(CADSystemsService.GetPipingHeatingAndCoolingSystems());
            Print("pump pipe system " + data.SystemUniqueId + " " + data.PumpSystemType + " qv " + data.Flow + " dp " + data.PressureDrop + " supply " + data.SupplyTemp);
        }
    }

    public class CadServicesTests
    {
        static readonly string[] Plugins = { "PelsaVik.dll", "Plugins.Tests.dll" };

        [Fact]
        public void ReadsTheDuctAProductGoesInto()
        {
            var output = Host.Run(Plugins, "TESTDUCTDATA");
            Assert.Contains("The object is not a straight duct.", output);
            Assert.Contains("fan duct True system 1 shape 1 400x200 qv 150 pressure 85", output);
            Assert.Contains("silencer duct elbow True shape 0 d 250", output);
        }

        [Fact]
        public void ReadsThePipeAPumpGoesInto()
        {
            var output = Host.Run(Plugins, "TESTPUMPDATA");
            Assert.Contains("The object is not a pipe of a piping system.", output);
            Assert.Contains("pump pipe system 3 SystemType_HeatingCooling qv 0.4 dp 12000 supply 70", output);
        }
    }
}
