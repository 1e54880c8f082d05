// Tests of the product-database jobs of 042's RenriRix.Utils.QPD.QbaseController on the Qbase stand-in's sample database.
using System;
using System.IO;
using RenriRix.Utils.QPD;
using RenriRix.Utils.QPD.Data;
using Xunit;

namespace Qbase.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own copy of the sample in
    /// the temp folder, deleted in Dispose. Writes made in one test never reach another test or the
    /// sample.
    /// </summary>
    public class SampleDatabaseTests : IDisposable
    {
        /// <summary>
        /// This class ID goes with every lookup, and all of the IDs read below are looked up under
        /// it.
        /// </summary>
        const uint SupplyAirDevice = 4477761;
        static readonly string Dictionary = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MagiQpd.ddq");
        readonly string database = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".qpd");

        public SampleDatabaseTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", "sample.qpd"), database);
        }

        public void Dispose()
        {
            File.Delete(database);
        }

        [Fact]
        public void ReadsAProductPropertyFromTheSampleDatabase()
        {
            var controller = new QbaseController(Dictionary);
            controller.OpenQbaseFile(database);

            // Assert.Equal compares in order, so the keys must come back in exactly this order.
            Assert.Equal(new[] { "SD", "SD-125", "SD-160", "SDR", "SDR-100", "SDR-125" }, controller.ReadAllIDsForClass(SupplyAirDevice).Keys);
            Assert.Equal("Supply diffuser SD 125", controller.GetProperty(SupplyAirDevice, "SD-125", 9552, typeof(string)).GetValue<string>());
            // Read on product SD as a string array, this property yields the codes of its two
            // variants.
            Assert.Equal(new[] { "SD-125", "SD-160" }, controller.GetProperty(SupplyAirDevice, "SD", 1604, typeof(string[])).GetValue<string[]>());

            controller.CloseQbaseFile();
        }

        [Fact]
        public void APropertySetOnAProductIsInTheFileWhenItIsOpenedAgain()
        {
            var controller = new QbaseController(Dictionary);
            controller.OpenQbaseFile(database);
            var weight = new ProductAttribute(1336, "Weight");
            weight.SetValue(3.5f);
            Assert.True(controller.SetProperty(SupplyAirDevice, "SDR-100", weight));
            // The first controller is closed and a new one is opened on the same file, so the
            // value read back comes from the file and not from the first controller.
            controller.CloseQbaseFile();

            controller = new QbaseController(Dictionary);
            controller.OpenQbaseFile(database);
            Assert.Equal(3.5f, controller.GetProperty(SupplyAirDevice, "SDR-100", 1336, typeof(float)).GetValue<float>());
            controller.CloseQbaseFile();
        }
    }
}
