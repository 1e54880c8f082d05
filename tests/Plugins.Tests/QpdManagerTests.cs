// Tests of 026's QPDManager and QmodelService on the Qbase stand-in's sample database and Q-model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// Each test reads the supply-type product "SD" through the dictionary file beside the test
    /// assembly, and expects it to have the two variants SD-125 and SD-160.
    /// </summary>
    public class QpdManagerTests
    {
        /// <summary>
        /// The dictionary file and the samples folder are looked up beside the test assembly, so
        /// both must be copied to the output directory.
        /// </summary>
        static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void ReadsAProductAndItsGeometryFromTheSampleDatabase()
        {
            var manager = new QPDManager(Path.Combine(Output, "MagiQpd.ddq"), null, "AutoCAD");
            manager.OpenDb(Path.Combine(Output, "samples", "sample.qpd"));

            // ReadProduct returns a general product for the class "dSupplyType", and the cast to
            // AirDevice throws at once if the reader builds another type for that class.
            var device = (AirDevice)manager.ReadProduct("SD", "dSupplyType");

            Assert.Equal("Example Air Oy", device.Manufacturer);
            Assert.Equal("SD", device.GetProductCodeAll());
            Assert.Equal(new[] { "SD-125", "SD-160" }, device.Variants.Select(v => v.ID));
            AirDeviceVariant selected = device.GetSelectedVariant();
            Assert.Equal("SD-125", selected.ID);
            Assert.Equal(125, selected.AirDeviceDimData.D1);
            Assert.Equal(new[] { 32.5f, 85f, 212.5f }, selected.ADpCurves.Select(c => c.DpRef));
            Assert.Equal("QM-ASD", device.GeometryModelID);

            // The geometry model is carried as Base64 text. Decoding it to a stream and pairing it
            // with the selected variant's parameter string lets the model report D as "125", and
            // the single ventilation port takes that diameter.
            var model = new QmodelService(new MemoryStream(Convert.FromBase64String(device.GeometryModelBase64Encoded)), selected.GeometryModelParams);
            Assert.True(model.GetModelParameterValue("D", out string diameter));
            Assert.Equal("125", diameter);
            Assert.Equal(125, model.GetVentilationConnectionPorts().Single().Diameter);
            manager.CloseDatabase();
        }

        [Fact]
        public void AProductOfTheDatabaseIsCopiedWithItsVariantsAndModelToTheTemporaryDatabase()
        {
            // As PlaceAirDevice hands a database product to the add-on: found by product codes in the one database beside the program.
            var device = new AirDevice
            {
                Class = "dSupplyType",
                DatabaseExistent = true,
                ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = "SD" } },
                Variants = new List<AirDeviceVariant> { new AirDeviceVariant { Selected = "1", ProductCodes = new List<ProductCode> { new ProductCode { Area = "ALL", Value = "SD-160" } } } }
            };
            // The device is passed by ref and comes back filled in from the database, found by its
            // product codes. Its ID becomes SD, the variant chosen by code SD-160 gets that
            // variant's geometry parameters, and VariantSizeIndex becomes 1, since SD-160 comes
            // second after SD-125 when counted from zero.
            QPDManager.CreateTempDatabase(ref device, "AutoCAD");
            try
            {
                Assert.Equal("SD", device.ID);
                Assert.Equal("SD-160", device.GetSelectedVariant().ID);
                Assert.Equal("D=160;W=435;H=150;", device.GetSelectedVariant().GeometryModelParams);
                Assert.Equal(1u, device.VariantSizeIndex);

                var copy = new QPDManager(Path.Combine(Output, "MagiQpd.ddq"), null, "AutoCAD");
                // The stream position is set back to 0 so that the copy is read from its start.
                device.QpdMemoryStream.Position = 0;
                copy.OpenDb(device.QpdMemoryStream);
                var read = (AirDevice)copy.ReadProduct("SD", "dSupplyType");
                Assert.Equal(new[] { "SD-125", "SD-160" }, read.Variants.Select(v => v.ID));
                Assert.Equal("QM-ASD", read.GeometryModelID);
                Assert.NotEmpty(read.GeometryModelBase64Encoded);
            }
            finally
            {
                // The temporary file name is read from the device as it was after
                // CreateTempDatabase, so the file is removed even when an assertion fails.
                QPDManager.DeleteTempDatabase(device.QpdTempFileName);
            }
        }

        [Fact]
        public void AVariantsAttenuationPerDamperPositionIsReadWithItsPositions()
        {
            // The sample database with attenuation per damper position stored on one variant.
            string database = Path.Combine(Path.GetTempPath(), "adlw-" + Guid.NewGuid().ToString("N") + ".qpd");
            // The edit adds one line after the exact text "1562 str SD-125\n" in the sample. If
            // the sample lacks that text, Replace changes nothing and the attenuation assertions
            // fail. The two added rows hold the values 5 with 3 and 9 with 6, and the assertions
            // expect them back as Adjustment and Lw125, in file order.
            File.WriteAllText(database, File.ReadAllText(Path.Combine(Output, "samples", "sample.qpd")).Replace("1562 str SD-125\n",
                "1562 str SD-125\n1655 struct[] { a:float:5 dLw125:float:3 } { a:float:9 dLw125:float:6 }\n"));
            try
            {
                var manager = new QPDManager(Path.Combine(Output, "MagiQpd.ddq"), null, "AutoCAD");
                manager.OpenDb(database);
                List<ADlw> attenuation = ((AirDevice)manager.ReadProduct("SD", "dSupplyType")).Variants.Single(v => v.ID == "SD-125").Adlw;
                // The database is closed before the assertions run, so a failing assertion never
                // leaves it open when the file is deleted.
                manager.CloseDatabase();
                Assert.Equal(new[] { 5f, 9f }, attenuation.Select(a => a.Adjustment));
                Assert.Equal(new[] { 3f, 6f }, attenuation.Select(a => a.Lw125));
            }
            finally
            {
                File.Delete(database);
            }
        }
    }
}
