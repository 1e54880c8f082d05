/*
 * Runs the DorlaRix assembly through BelviLix.Tests.Host.Run with the -MAGIDWGPRJCHECK command on
 * a folder and checks what it writes: a CSV with one row per drawing, plus console output. Each
 * test uses its own temporary folder named with a GUID.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DorlaRix.Tests
{
    public class DwgPrjCheckerTests
    {
        [Fact]
        public void CommandLineCheckWritesTheCsvForAFolderOfDrawings()
        {
            // The sample drawings are copied from a Drawings folder beside the test binaries, so
            // that folder has to be deployed with the build.
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var folder = Path.Combine(Path.GetTempPath(), "DorlaRix-" + Guid.NewGuid().ToString("N"));
            // Creating the prj subfolder also creates the folder above it, so one call sets up
            // both.
            Directory.CreateDirectory(Path.Combine(folder, "prj"));
            try
            {
                foreach (var name in new[] { "Hpv.dwg", "Mce.dwg" })
                    File.Copy(Path.Combine(bin, "Drawings", name), Path.Combine(folder, name));
                // An empty file is enough. The expected rows show Hpv.dwg resolving to this path
                // with Ok, while Mce.dwg names Beta.mep, which is never created.
                File.WriteAllText(Path.Combine(folder, "prj", "Alpha.epj"), "");
                // A file the stand-in cannot read still gets its line.
                File.WriteAllText(Path.Combine(folder, "Plain.dwg"), "not a drawing");

                var output = BelviLix.Tests.Host.Run(new[] { "DorlaRix.dll" }, "-MAGIDWGPRJCHECK", folder);

                var hpv = Path.Combine(folder, "Hpv.dwg") + "," + Path.Combine(folder, "prj", "Alpha.epj") + ",Ok";
                var mce = Path.Combine(folder, "Mce.dwg") + ",Beta.mep,File not found";
                var plain = Path.Combine(folder, "Plain.dwg") + ",,Data not found";
                // The CSV lands inside the checked folder, so deleting the folder also removes it.
                var lines = File.ReadAllLines(Path.Combine(folder, "MagiDwgPrjCheck.csv"));
                Assert.Equal("Drawing file path name,Project file path name,Status", lines[0]);
                // Rows are sorted before the comparison because their order is not asserted. All
                // paths share the folder prefix, so Hpv, Mce and Plain sort in that order.
                Assert.Equal(new[] { hpv, mce, plain }, lines.Skip(1).OrderBy(l => l).ToArray());
                Assert.Contains(Path.Combine(folder, "Mce.dwg") + " => Beta.mep", output);
            }
            finally
            {
                // The recursive delete runs even when an assertion fails, so no copied drawings or
                // CSV are left behind.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CommandLineCheckOfAFolderThatDoesNotExistSaysSo()
        {
            var folder = Path.Combine(Path.GetTempPath(), "DorlaRix-" + Guid.NewGuid().ToString("N"));

            var output = BelviLix.Tests.Host.Run(new[] { "DorlaRix.dll" }, "-MAGIDWGPRJCHECK", folder);

            // The folder is never created. The message puts the path on its own line after a bare
            // \n, not Environment.NewLine.
            Assert.Contains("Can't read folder\n" + folder, output);
        }
    }
}
