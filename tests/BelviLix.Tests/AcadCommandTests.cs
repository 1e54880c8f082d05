/*
 * TESTINSTALLDEVICE deserializes a fixed device with two variants, sets the user code and size
 * index on the selected one and installs it. The test runs the host with PelsaVik.dll and this
 * assembly and checks that the install answers the add-on's insert command with a text entity
 * carrying the device's attributes.
 */
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.TorleTro.CLI;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>Installs a supply air device as the configurator hands it over, with the user's variant code.</summary>
    public static class InstallDeviceCommand
    {
        const string DeviceXml = "<air_device><id>TD-125</id><class>dSupplyType</class><installation_definition>Wall</installation_definition>"
            + "<variants><variant selected=\"0\"><id>V1</id><air_flow>20</air_flow></variant>"
            + "<variant selected=\"1\"><id>V2</id><geometry_model_params>connsize=3;collarlength=50</geometry_model_params><air_flow>35.5</air_flow></variant></variants></air_device>";

        [CommandMethod("TESTINSTALLDEVICE")]
        public static void Install()
        {
            var device = XmlSerializeUtils.DeserializeObject<AirDevice>(DeviceXml);
            // In DeviceXml, V2 has selected="1", so the expected air flow 35.5 and collarlength 50
            // come from V2, not V1.
            device.GetSelectedVariant().UserCode = "TD1";
            device.VariantSizeIndex = 2;
            AcadCommand.BelviLixInstallAirDevice(device);
        }
    }

    public class AcadCommandTests
    {
        [Fact]
        public void InstallAirDeviceAnswersTheAddOnsInsertCommand()
        {
            // The third input line answers the insertion point prompt and comes back as the
            // position (1000,2000,2700).
            var output = Host.Run(new[] { "PelsaVik.dll", "BelviLix.Tests.dll" }, "TESTINSTALLDEVICE", "1000,2000,2700");

            Assert.Contains("Command: _MAGIDSUX", output);
            Assert.Matches("added   DBText \\w+: layer 0, \"EWAPART_SUPPLYAIRDEVICE\" at \\(1000,2000,2700\\).*part\\[0\\]/qpdclass\\[0\\]/name\\[0\\]=dSupplyType.*productkey\\[0\\]=TD-125.*usercode\\[0\\]=TD1.*sizeindex\\[0\\]=2"
                + ".*installation\\[0\\]/mode\\[0\\]=10.*qv_set\\[0\\]/ls\\[0\\]=35.5.*collarlength\\[0\\]=50", output);
        }
    }
}
