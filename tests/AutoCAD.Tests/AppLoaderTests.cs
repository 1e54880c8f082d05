/*
 * The test checks that the loader, run inside the host process, loads only the apps that the
 * registered apps file lists with autoload on. It first points the MCApps registry value at a temp
 * file that does not exist yet and reads the output up to the first prompt, where nothing may have
 * loaded. Only then does it create the apps folder contents and the apps file, send MCCLOAD and
 * read the rest of the output. ListedPlugin's Initialize prints the marker line that proves the
 * copied assembly was loaded. The finally block restores the registry value and deletes the files
 * it created.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;
using Xunit;

namespace AutoCAD.Tests
{
    /// <summary>The plug-in that the apps file lists in the test: MCCLOAD loads this assembly from the apps folder.</summary>
    public class ListedPlugin : IExtensionApplication
    {
        /// <summary>
        /// Initialize needs an active document, because it writes through that document's editor.
        /// </summary>
        public void Initialize() => Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nListedPlugin initialized\n");
        public void Terminate() { }
    }

    public class AppLoaderTests
    {
        const string KeyPath = @"SOFTWARE\Welvidor Oy\MagiCloud Connect";

        // Mono keeps the registry in files and writes them later; Flush makes the value visible to the host process now.
        static void SetApps(object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                // A null value deletes the entry, and false keeps a missing entry from throwing,
                // so restoring a value that was absent before removes it again.
                if (value == null) key.DeleteValue("MCApps", false); else key.SetValue("MCApps", value);
                key.Flush();
            }
        }

        /// <summary>
        /// Reads one character at a time until the text ends with the prompt, because the prompt
        /// has no line end and a line read could wait on it; at end of stream it returns what it
        /// has, without the prompt.
        /// </summary>
        static string ReadToPrompt(StreamReader reader)
        {
            var sb = new StringBuilder();
            while (!sb.ToString().EndsWith("Command: "))
            {
                int c = reader.Read();
                if (c < 0) break;
                sb.Append((char)c);
            }
            return sb.ToString();
        }

        [Fact]
        public async Task MccloadLoadsListedAppsThroughTheHost()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            // The loader resolves entries under Program Files (empty under Mono, so the folder is /MagiCloud Connect/Acad).
            var appsDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\MagiCloud Connect\Acad\";
            // The Guid makes the file name unique to this run.
            var appsFile = Path.Combine(Path.GetTempPath(), "GALSARENApps-" + Guid.NewGuid().ToString("N") + ".xml");
            // Null when the key or value is absent; SetApps(null) in the finally then deletes the
            // value.
            var previous = Registry.LocalMachine.OpenSubKey(KeyPath)?.GetValue("MCApps");
            SetApps(appsFile);
            var host = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "AcadHost.exe") + "\" \"" + Path.Combine(bin, "GALSARENAppLoader.dll") + "\"")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            try
            {
                // Initialize finds no apps file yet, so it loads nothing.
                var start = ReadToPrompt(host.StandardOutput);
                Assert.DoesNotContain("ListedPlugin", start);

                Directory.CreateDirectory(appsDir);
                // Copies this test assembly, so loading it from the apps folder runs
                // ListedPlugin.Initialize.
                File.Copy(Path.Combine(bin, "AutoCAD.Tests.dll"), appsDir + "AutoCAD.Tests.dll", true);
                // Broken.dll is text and must give the failure line; Tools.arx is empty and must
                // give the loaded-module line.
                File.WriteAllText(appsDir + "Broken.dll", "not an assembly");
                File.WriteAllText(appsDir + "Tools.arx", "");
                File.WriteAllText(appsFile, "<GALSARENApp><App autoload=\"true\">AutoCAD.Tests.dll</App><App autoload=\"true\">Broken.dll</App>"
                    + "<App autoload=\"true\">Tools.arx</App><App autoload=\"false\">Skipped.arx</App><App autoload=\"true\">Absent.dll</App></GALSARENApp>");
                // Skipped.arx exists, so its absence from the output comes from autoload="false";
                // Absent.dll is listed but never created.
                File.WriteAllText(appsDir + "Skipped.arx", "");

                host.StandardInput.WriteLine("MCCLOAD");
                // Closing input ends the host's command loop, so the read to the end can complete.
                host.StandardInput.Close();
                var read = host.StandardOutput.ReadToEndAsync();
                // If the 60-second delay finishes first, Assert.Same fails instead of the test
                // hanging.
                Assert.Same(read, await Task.WhenAny(read, Task.Delay(60000)));
                var output = await read;

                Assert.Contains("ListedPlugin initialized", output);
                Assert.Contains("] Failed to load: " + appsDir + "Broken.dll", output);
                Assert.Contains("Loaded module " + appsDir + "Tools.arx", output);
                Assert.DoesNotContain("Skipped.arx", output);
                Assert.DoesNotContain("Absent.dll", output);
            }
            finally
            {
                // Gives the host 10 seconds to exit before killing it; the apps folder itself is
                // left in place.
                if (!host.WaitForExit(10000)) host.Kill();
                foreach (var f in new[] { "AutoCAD.Tests.dll", "Broken.dll", "Tools.arx", "Skipped.arx" }) File.Delete(appsDir + f);
                File.Delete(appsFile);
                SetApps(previous);
            }
        }
    }
}
