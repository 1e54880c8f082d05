// Tests of 026's QPDManager and QmodelService on the Qbase stand-in's sample database and Q-model.
using System;
using System.IO;
using System.Linq;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using Xunit;

namespace Plugins.Tests
{
    public class QpdManagerTests
    {
        static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;

        [Fact]
        public void ReadsAProductAndItsGeometryFromTheSampleDatabase()
        {
            var manager = new QPDManager(Path.Combine(Output, "MagiQpd.ddq"), null, "AutoCAD");
            manager.OpenDb(Path.Combine(Output, "samples", "sample.qpd"));

            var device = (AirDevice)manager.ReadProduct("SD", "dSupplyType");

            Assert.Equal("Example Air Oy", device.Manufacturer);
            Assert.Equal("SD", device.GetProductCodeAll());
            Assert.Equal(new[] { "SD-125", "SD-160" }, device.Variants.Select(v => v.ID));
            AirDeviceVariant selected = device.GetSelectedVariant();
            Assert.Equal("SD-125", selected.ID);
            Assert.Equal(125, selected.AirDeviceDimData.D1);
            Assert.Equal(new[] { 32.5f, 85f, 212.5f }, selected.ADpCurves.Select(c => c.DpRef));
            Assert.Equal("QM-ASD", device.GeometryModelID);

            var model = new QmodelService(new MemoryStream(Convert.FromBase64String(device.GeometryModelBase64Encoded)), selected.GeometryModelParams);
            Assert.True(model.GetModelParameterValue("D", out string diameter));
            Assert.Equal("125", diameter);
            Assert.Equal(125, model.GetVentilationConnectionPorts().Single().Diameter);
            manager.CloseDatabase();
        }
    }
}
