using System.Linq;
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
            var editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // As the plug-ins do: nothing is placed unless the add-on runs with a project open.
            if (!magiCom.IsBelviLixAndProjectLoaded())
            {
                editor.WriteMessage("\nnot placed: " + magiCom.GetLastCallString() + "\n");
                return;
            }
            string handle = magiCom.CreateConnectionStub(MagiComUtils.ConnectionStub_FunctionalType.Radiator, "", 3, -1, "", 0.0, 0.0, 0.0, 0.0, 1200.0, null, null, null);
            editor.WriteMessage("\nstub " + handle + ": " + magiCom.GetPartAttribute<string>(handle, "/Part/Function/Name")
                + " system " + magiCom.GetPartAttribute<int>(handle, "/part/system/id") + " qv " + magiCom.GetPartAttribute<double>(handle, "/Part/Qv_Set/ls")
                + " heating " + magiCom.GetPartAttribute<double>(handle, "/Part/P_Heating/W") + " connections " + magiCom.GetNumberOfConnections(handle) + "\n");
        }
    }

    /// <summary>Prints the open project's heating systems and the platform settings that MagiComUtils reads from the add-on.</summary>
    public static class ProjectCommand
    {
        [CommandMethod("TESTPROJECT")]
        public static void Project()
        {
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            var settings = magiCom.ReadPlatformSettings();
            var editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            foreach (var s in magiCom.GetSystems(MagiComUtils.SystemTypeName.heating).Concat(magiCom.GetSystems(MagiComUtils.SystemTypeName.ductwork)))
                editor.WriteMessage("\nsystem " + s.ID + " " + s.Name + " " + (int)s.SystemType + " " + s.PipeSystemType + " " + s.TransferMediaName + " " + s.TransferMediaDensity);
            editor.WriteMessage("\nplatform " + settings.Platform + " " + settings.PlatformVersion + " " + settings.Language.Value + " add-on " + settings.BelviLixVersion
                + " air " + settings.AirFlowUnit.Value + " piping " + settings.PipingLiquidFlowUnit.Value + " " + settings.PipingLiquidPressureUnit.Value + " " + settings.PipingLiquidTemperatureUnit.Value + "\n");
        }
    }

    /// <summary>Reads a part attribute through MagiComUtils without checking that the add-on runs, and prints the result and the last error.</summary>
    public static class UncheckedAttributeCommand
    {
        [CommandMethod("TESTUNCHECKEDATTRIBUTE")]
        public static void UncheckedAttribute()
        {
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            var editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            editor.WriteMessage("\nread " + magiCom.GetPartAttribute("1", "/Part/Function/Name", "none") + " error " + magiCom.GetLastError() + "\n");
        }
    }

    public class MagiComUtilsTests
    {
        [Fact]
        public void PlacesAPartInTheDrawingAndReadsItsAttributesBack()
        {
            var output = Host.Run(new[] { "PelsaVik.dll", "BelviLix.Tests.dll" }, "TESTPLACESTUB");
            // The radiator's flow is raised to its lower limit; its heating power is written as given.
            Assert.Matches(@"stub (\w+): Radiator system 3 qv 1E-05 heating 1200 connections 0", output);
            Assert.Contains("added   DBText", output);

            // Without the add-on nothing is placed and the wrapper tells why.
            Assert.Contains("not placed: BelviLix is not loaded", Host.Run(new[] { "BelviLix.Tests.dll" }, "TESTPLACESTUB"));
        }

        [Fact]
        public void AttributeCallsWithoutTheAddOnFailWithoutCallingIt()
        {
            // The add-on is not offered, so the wrapper reports failure: the read gives the default
            // and the last error says why.
            var output = Host.Run(new[] { "BelviLix.Tests.dll" }, "TESTUNCHECKEDATTRIBUTE");
            Assert.Contains("read none error BelviLix is not loaded", output);
        }

        [Fact]
        public void ReadsTheProjectsSystemsAndUnits()
        {
            var output = Host.Run(new[] { "PelsaVik.dll", "BelviLix.Tests.dll" }, "TESTPROJECT");
            // Heating systems with supply warmer than return are HHD, others HHS; transfer media ids count from 1.
            Assert.Contains("system 3 Radiator heating 100 HHD Water 998", output);
            Assert.Contains("system 4 Cooling 100 HHS Ethylene glycol 30 % 1040", output);
            // Ductwork systems take their type from the project and are CHW for the pipe kind.
            Assert.Contains("system 2 Extract air 2 CHW  0", output);
            Assert.Contains("platform AutoCAD 2021 en add-on 20230100 air l/s piping l/s kPa C", output);
        }
    }
}
