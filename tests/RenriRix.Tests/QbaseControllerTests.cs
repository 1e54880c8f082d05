using System;
using System.IO;
using System.Linq;
using RenriRix.Utils.QPD;
using Xunit;

namespace RenriRix.Tests
{
    [Collection("Connect")]
    public class QbaseControllerTests
    {
        private const uint SupplyAirDeviceClass = 4477761;

        private static readonly string Database = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "data", "api", "connect", "attachment", "0b7d1c52-6a35-4f4e-9a5d-3f6f2c1d9e01", "autocad_2024", "KSO.qpd");

        public QbaseControllerTests(ConnectFixture fixture)
        {
        }

        [Fact]
        public void A_product_database_is_opened_and_a_products_properties_read()
        {
            var controller = new QbaseController();
            controller.OpenQbaseFile(Database);

            Assert.Equal(3, controller.ReadAllIDsForClass(SupplyAirDeviceClass).Count);
            var entry = controller.GetEntry(SupplyAirDeviceClass, "KSO-125");
            Assert.Equal("KSO-125", entry.GetAttributes().Single(a => a.AttributeID == 100).GetValue<string>());
            Assert.Equal(0.019, controller.GetProperty(SupplyAirDeviceClass, "KSO-125", 102, typeof(double)).GetValue<double>());

            controller.CloseQbaseFile();
        }
    }
}
