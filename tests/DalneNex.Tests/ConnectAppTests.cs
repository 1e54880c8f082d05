using System;
using System.Diagnostics;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Xunit;

namespace DalneNex.Tests
{
    /// <summary>A command of the test assembly (loaded by the host beside the Connect app): empties the ribbon, as when AutoCAD reloads its CUI.</summary>
    public static class RibbonCommands
    {
        [CommandMethod("TESTCLEARRIBBON")]
        public static void ClearRibbon() => ComponentManager.Ribbon.Tabs.Clear();
    }

    public class ConnectAppTests
    {
        /// <summary>
        /// Runs the AutoCAD host on the Connect app from a copy of the test folder (without the
        /// assemblies named in missing), with the log on standard output, and returns what it printed.
        /// </summary>
        static string RunHost(string[] missing, params string[] input)
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var dir = Path.Combine(Path.GetTempPath(), "dalnenex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                foreach (var file in Directory.GetFiles(bin))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
                foreach (var name in missing)
                    File.Delete(Path.Combine(dir, name));
                var start = new ProcessStartInfo("mono", $"\"{Path.Combine(dir, "AcadHost.exe")}\" \"{Path.Combine(dir, "DalneNex.Connect.App.dll")}\" \"{Path.Combine(dir, "DalneNex.Tests.dll")}\"")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                start.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Out";
                using (var host = Process.Start(start))
                {
                    foreach (var line in input) host.StandardInput.WriteLine(line);
                    host.StandardInput.Close();
                    var read = host.StandardOutput.ReadToEndAsync();
                    if (!read.Wait(120000)) host.Kill();
                    Assert.True(read.IsCompleted, "the host did not end");
                    return read.Result;
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void InitializeBuildsTheConnectTabWithTheModulesPanelsAndButtons()
        {
            var output = RunHost(new string[0]);

            Assert.Contains("ribbon tab \"BelviLix Connect\"", output);
            Assert.Contains("panel \"BelviLix Connect\"", output);
            Assert.Contains("button \"About\"", output);
            foreach (var module in new[] { "SymeRel", "Caldalix", "ManufacturerTemplate", "TalleLor", "Dalnebex" })
                Assert.Contains("panel \"" + module + "\"", output);
        }

        [Fact]
        public void ReloadCuiBuildsTheTabAgain()
        {
            var output = RunHost(new string[0], "TESTCLEARRIBBON", "GALSARENAppReloadCUI");

            var reload = output.Substring(output.IndexOf("Command: GALSARENAppReloadCUI", StringComparison.Ordinal));
            Assert.Contains("ribbon tab \"BelviLix Connect\"", reload);
            Assert.Contains("button \"About\"", reload);
        }

        [Fact]
        public void AModuleThatFailsToLoadIsReportedAndTheOthersLoad()
        {
            var output = RunHost(new[] { "DalneNex.Connect.AutoCAD.Caldalix.dll" });

            Assert.Contains("GALSAREN ERROR: System.IO.FileNotFoundException", output);
            Assert.Contains("DalneNex.Connect.AutoCAD.Caldalix", output);
            Assert.DoesNotContain("panel \"Caldalix\"", output);
            Assert.Contains("panel \"ManufacturerTemplate\"", output);
            Assert.Contains("panel \"SymeRel\"", output);
        }
    }
}
