/*
 * The test deserializes a two-module hood and checks which module has a supply device, its supply
 * id and the product classes the hood reports.
 */
using BelviLix.Plugins;
using BelviLix.Plugins.Models.Hood;
using Xunit;

namespace BelviLix.Tests
{
    public class HoodTests
    {
        // A hood as the configurator sends it: one module with a supply device (SNR=1), one without.
        const string HoodXml = "<hood><hood_modules>"
            + "<hood_module><product_code>KH-1</product_code><qmodel_params>WDT=1000;PL=100;DPT=500;HGT=400;ENR=2;ESZ=200;SNR=1;SSZ=160</qmodel_params></hood_module>"
            + "<hood_module><product_code>KH-2</product_code><qmodel_params>WDT=800;DPT=500;HGT=400;ENR=1;ESZ=200</qmodel_params></hood_module>"
            + "</hood_modules></hood>";

        [Fact]
        public void HoodModuleHasASupplyDeviceOnlyWithSupplyConnections()
        {
            var hood = XmlSerializeUtils.DeserializeObject<Hood>(HoodXml);

            Assert.True(hood.HoodModules[0].HasSupplyDevice);
            // The expected id fits the first module's parameters: WDT plus PL (1000 + 100 = 1100),
            // DPT 500, HGT 400, and SNR 1 of size SSZ 160.
            Assert.Equal("-1100x500x400-(1x160)", hood.HoodModules[0].DbIdSupply);
            Assert.False(hood.HoodModules[1].HasSupplyDevice);
            Assert.Equal(string.Empty, hood.HoodModules[1].DbIdSupply);
            // Both classes appear because one module has supply connections.
            Assert.Equal("dExtractType;dSupplyType", hood.StatisticsProductClass());
        }
    }
}
