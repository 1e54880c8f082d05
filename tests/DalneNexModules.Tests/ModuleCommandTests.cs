using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Autodesk.AutoCAD.Runtime;
using CloudService;
using Xunit;

namespace DalneNexModules.Tests
{
    /// <summary>Commands of the test assembly (loaded by the host beside the Connect app) that set up the drawing.</summary>
    public static class DrawingCommands
    {
        /// <summary>Places Brinebex units (void provisions, part type 63) through the add-on stand-in: notes BX-100, BX-100 and BX-200.</summary>
        [CommandMethod("TESTADDUNITS")]
        public static void AddUnits()
        {
            var server = (PelsaVik.AddOnServer)AcadStandIn.ActiveObjects.ByProgId["PelsaVik.BelviLix"];
            var units = new[] { Tuple.Create("BX-100", "0 0 0"), Tuple.Create("BX-100", "500 0 0"), Tuple.Create("BX-200", "1000 0 0") };
            foreach (var unit in units)
            {
                var part = new XElement("CreatePart", new XElement("Part",
                    new XElement("Type", new XElement("ID", "63"), new XElement("Define", "EWAPART_VOID_PROVISION")),
                    new XElement("Void", new XElement("Note", unit.Item1)),
                    new XElement("Position", new XElement("WCS", unit.Item2))));
                server.createPart(part.ToString(), out _);
            }
        }
    }

    public class ModuleCommandTests
    {
        internal static string RunHost(params string[] input) => RunHost(new string[0], input);

        /// <summary>
        /// Runs the AutoCAD host on the add-on stand-in, the Connect app and this assembly from a copy of the
        /// test folder (without the files named in missing), with the cloud stand-in (the modules' features
        /// enabled) on a free port that the copy's RenriRix.settings.json names, and the log on standard output.
        /// </summary>
        internal static string RunHost(string[] missing, params string[] input)
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var dir = Path.Combine(Path.GetTempPath(), "dalnenex-modules-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            try
            {
                foreach (var file in Directory.GetFiles(bin))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
                foreach (var name in missing)
                    File.Delete(Path.Combine(dir, name));
                File.WriteAllText(Path.Combine(dir, "RenriRix.settings.json"), "{ \"ConfigServiceUrl\": \"" + url + "\" }");
                var args = string.Join(" ", new[] { "AcadHost.exe", "PelsaVik.dll", "DalneNex.Connect.App.dll", "DalneNexModules.Tests.dll" }.Select(f => "\"" + Path.Combine(dir, f) + "\""));
                var start = new ProcessStartInfo("mono", args) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                start.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Out";
                using (var server = new CloudServer(Path.Combine(bin, "data"), url))
                {
                    server.Start();
                    using (var host = Process.Start(start))
                    {
                        // The modules take the cloud's feature states when the Connect UI updates: in AutoCAD on its
                        // ribbon events, here (a ribbon without items under Mono) through GALSARENAppReloadCUI.
                        host.StandardInput.WriteLine("GALSARENAppReloadCUI");
                        foreach (var line in input) host.StandardInput.WriteLine(line);
                        host.StandardInput.Close();
                        var read = host.StandardOutput.ReadToEndAsync();
                        if (!read.Wait(120000)) host.Kill();
                        Assert.True(read.IsCompleted, "the host did not end");
                        return read.Result;
                    }
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>The part of the output from the command's prompt line up to the next command.</summary>
        internal static string After(string output, string command)
        {
            var start = output.IndexOf("Command: " + command, StringComparison.Ordinal);
            Assert.True(start >= 0, command + " did not run");
            var end = output.IndexOf("Command: ", start + 9, StringComparison.Ordinal);
            return end < 0 ? output.Substring(start) : output.Substring(start, end - start);
        }

        [Fact]
        public void BrinebexBillOfMaterialsCountsTheUnitsOfTheDrawingByProductCode()
        {
            var csv = Path.Combine(Path.GetTempPath(), "brinebex-" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                RunHost("TESTADDUNITS", "GALSARENBrinebexBillOfMaterials", csv);


                var rows = File.ReadAllLines(csv);
                Assert.Contains(rows, r => r.Contains("2") && r.Contains("BX-100"));
                Assert.Contains(rows, r => r.Contains("1") && r.Contains("BX-200"));
            }
            finally
            {
                File.Delete(csv);
            }
        }

        [Fact]
        public void BrinebexAddUnitTextLabelsThePickedUnitWithTheProductCodeItsNoteHolds()
        {
            // The third unit placed (note BX-200) has handle F in the new drawing.
            var output = RunHost("TESTADDUNITS", "GALSARENBrinebexAddUnitText", "F", "1500,800,0");

            var added = After(output, "GALSARENBrinebexAddUnitText");
            Assert.Contains("added   MLeader", added);
            Assert.Contains("BX-200", added);
        }

        [Fact]
        public void BrinebexEditUnitOfUnitsItDidNotWriteSaysNoPipesWereFound()
        {
            // The add-on's units hold no Brinebex data (no pipe); the wall pick is skipped.
            var output = RunHost("TESTADDUNITS", "GALSARENBrinebexEditUnit", "*Cancel*", "D E F");

            var edit = After(output, "GALSARENBrinebexEditUnit");
            Assert.Contains("No pipes were found.", edit);
            Assert.Contains("(drawing unchanged)", edit);
        }

        [Fact]
        public void ACancelledPromptEndsTheCommandWithNothingAdded()
        {
            var output = RunHost(
                "TESTADDUNITS",
                "GALSARENBrinebexInsertUnit", "*Cancel*",
                "GALSARENBrinebexEditUnit", "*Cancel*", "*Cancel*",
                "GALSARENBrinebexViewUnit", "*Cancel*",
                "GALSARENBrinebexAddUnitText", "*Cancel*",
                "GALSARENBrinebexBillOfMaterials", "*Cancel*",
                "GALSARENBratanoHoodsImport");

            foreach (var command in new[] { "GALSARENBrinebexInsertUnit", "GALSARENBrinebexEditUnit", "GALSARENBrinebexViewUnit", "GALSARENBrinebexAddUnitText", "GALSARENBrinebexBillOfMaterials" })
                Assert.Contains("(drawing unchanged)", After(output, command));
            // The hood file dialog, closed unanswered (the host cancels dialogs), inserts no hood.
            Assert.Contains("[Dialog Open] closed", After(output, "GALSARENBratanoHoodsImport"));
            Assert.Contains("(drawing unchanged)", After(output, "GALSARENBratanoHoodsImport"));
            Assert.DoesNotContain("Unknown command", output);
        }
    }
}
