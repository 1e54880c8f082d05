/*
 * The test writes the folder under the MagiCreate registry key that BelviLix_Create should start
 * the program from, runs the command in the host and then restores the old value. SetDirectory
 * works like the apps setter in the loader test: null deletes the value.
 */
using Microsoft.Win32;
using Xunit;

namespace BelviLix.Tests
{
    public class MagiCreateTests
    {
        const string KeyPath = @"Software\Welvidor Oy\MagiCreate";

        // Mono keeps the registry in files; Flush makes the value visible to the host process now.
        static void SetDirectory(object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                if (value == null) key.DeleteValue("Directory", false); else key.SetValue("Directory", value);
                key.Flush();
            }
        }

        [Fact]
        public void BelviLixCreateStartsMagiCreateFromTheRegisteredFolder()
        {
            var previous = Registry.LocalMachine.OpenSubKey(KeyPath)?.GetValue("Directory");
            // BaseDirectory ends with a separator, which is trimmed so the stored value names the
            // folder.
            SetDirectory(Host.Bin.TrimEnd('/', '\\'));
            try
            {
                var output = Host.Run(new[] { "BelviLix.Plugins.MagiCreate.dll" }, "BelviLix_Create");
                // Checks the arguments that the started program reports.
                Assert.Contains("MagiCreate started with arguments: /mcaca", output);
            }
            finally
            {
                SetDirectory(previous);
            }
        }
    }
}
