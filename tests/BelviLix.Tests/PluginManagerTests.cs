/*
 * The test switches two disciplines off and Room on through the settings, checks the list of used
 * disciplines and its order, and then deletes the registry subkey those settings write.
 */
using BelviLix.PluginManager.PluginManagerWPF.Models;
using Microsoft.Win32;
using Xunit;

namespace BelviLix.Tests
{
    public class PluginManagerTests
    {
        [Fact]
        public void UsedDisciplinesLeaveOutTheOnesSwitchedOff()
        {
            SettingsPluginMgr.Platform = SettingsStorage.Platform.MCACA;
            var settings = new SettingsStorage();
            // The switches are stored under the current user at this subkey, which the finally
            // block removes with its whole tree.
            const string key = SettingsStorage.SubKeyRoot + @"\mcaca\Diciplines";
            try
            {
                settings.Ventilation = false;
                settings.Electrical = false;
                settings.Room = true;

                Assert.Equal(new[] { "HeatingAndPiping", "Sprinklers", "Sewerage", "TeleData", "BuildingAutomation", "Room", "SystemDesigner", "CircuitDesigner" },
                    settings.UsedDisciplines());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }
    }
}
