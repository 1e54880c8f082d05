// Tests of the product-database jobs of 047 (RenroTo.QbaseHandlers.QbaseController and the product models),
// made through the same Qbase, Qdraw and MagiQpdSrv calls, in the same order, as 047's code makes them.
using System;
using System.IO;
using MagiQpdSrv;
using Qbase;
using Qdraw;
using Xunit;

namespace Qbase.Tests
{
    public class SampleDatabaseTests : IDisposable
    {
        const uint SupplyAirDevice = 4477761;
        const uint QmodelClass = 4476241;
        readonly string database = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".qpd");

        public SampleDatabaseTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", "sample.qpd"), database);
        }

        public void Dispose()
        {
            File.Delete(database);
        }

        /// <summary>QbaseController(db, false) with its default dictionary, then GetProperty(class, id, attr, typeof(string)).</summary>
        static CQbaseFile Open(string database)
        {
            var file = new CQbaseFile();
            Assert.True(file.openDatabase(AppDomain.CurrentDomain.BaseDirectory + "\\MagiQpd.ddq", database, false));
            return file;
        }

        [Fact]
        public void ReadsAProductPropertyFromTheSampleDatabase()
        {
            var file = Open(database);
            string code = null;
            Assert.True(file.fetchEqualRec(SupplyAirDevice, "SD-125"));
            Assert.True(file.getStr(1562, ref code) && code != null);
            Assert.Equal("SD-125", code);
            Assert.True(file.closeDatabase());
        }

        /// <summary>ReadLightProducts / ReadClassDatabaseGroupProducts: a locked member scan under a filter.</summary>
        [Fact]
        public void ScansTheMembersOfAClassThatPassTheFilter()
        {
            var file = Open(database);
            Assert.Equal(new[] { "SD", "SDR" }, Scan(file, f => f.setFilter(1150, string.Empty, string.Empty)));
            Assert.Equal(new[] { "SD", "SDR" }, Scan(file, f => f.setFilter(1200, "=", 1)));
            Assert.Equal(new[] { "SD-125", "SD-160", "SDR-100", "SDR-125" }, Scan(file, f => f.setFilter(1150, "!", string.Empty)));
            Assert.Equal(new[] { "SD-160" }, Scan(file, f => f.setFilter(1562, "=", "SD-160")));
            Assert.False(file.setFilter(1150, "~", string.Empty));
        }

        static string[] Scan(CQbaseFile file, Func<CQbaseFile, bool> filter)
        {
            var ids = new System.Collections.Generic.List<string>();
            Assert.True(file.lockForRead());
            file.resetFilters();
            Assert.True(filter(file));
            for (bool found = file.fetchFirstMember(SupplyAirDevice); found; found = file.fetchNextMember())
            {
                string id = string.Empty;
                file.getObjId(ref id);
                ids.Add(id);
            }

            Assert.True(file.endLock());
            return ids.ToArray();
        }

        public class ADpCurves
        {
            public float a;
            public float Qv;
            public float Dp;
        }

        /// <summary>UpdateFileHeader, CreateProduct and RemoveProduct: saved records are in the file when it is opened again; unsaved changes are not.</summary>
        [Fact]
        public void SavedRecordsAreInTheFileWhenItIsOpenedAgain()
        {
            var file = Open(database);
            Assert.True(file.fetchEqualRec(3158064, "FILEHEADER") && file.setStr(1503, "Other Oy") && file.saveRec());
            Assert.True(file.createRec(SupplyAirDevice, "SD-200"));
            Assert.True(file.setShortArray(1110, new short[] { 1, 2 }) && file.setStructArray(1652, new[] { new ADpCurves { a = 3, Qv = 0.2f, Dp = 40 } }));
            Assert.True(file.saveRec());
            Assert.True(file.fetchEqualRec(SupplyAirDevice, "SD-160") && file.setStr(1562, "unsaved"));
            Assert.True(file.deleteRec(SupplyAirDevice, "SDR-100"));
            Assert.True(file.closeDatabase());

            file = Open(database);
            string text = null;
            short[] shorts = null;
            Assert.True(file.fetchEqualRec(3158064, "FILEHEADER") && file.getStr(1503, ref text));
            Assert.Equal("Other Oy", text);
            Assert.True(file.fetchEqualRec(SupplyAirDevice, "SD-200") && file.getShortArray(1110, ref shorts));
            Assert.Equal(new short[] { 1, 2 }, shorts);
            var curves = (ADpCurves[])file.getStructArray(1652, typeof(ADpCurves));
            Assert.Equal(0.2f, curves[0].Qv);
            Assert.True(file.fetchEqualRec(SupplyAirDevice, "SD-160") && file.getStr(1562, ref text));
            Assert.Equal("SD-160", text);
            Assert.False(file.existRec(SupplyAirDevice, "SDR-100"));
            file.closeDatabase();
        }

        /// <summary>GetConnectionPortsWithCurrentDimensions: the port of the product's Q-model follows the variant's dimensions.</summary>
        [Fact]
        public void ModelPortsFollowTheDimensions()
        {
            var file = Open(database);
            MemoryStream model = null;
            Assert.True(file.fetchEqualRec(QmodelClass, "QM-ASD") && file.getAttachment(ref model));
            var geometry = new C3dGeometry();
            CQmdConnectionPort[] ports = null;
            Assert.True(geometry.setQModel(ref model));
            geometry.setQmodelParameterValue("D", "160");
            geometry.calculatePictureModel();
            Assert.True(geometry.getConnectionPorts(ref ports));
            short shape = -1, width = 0, height = 0;
            ports[0].getConnectionSize(ref shape, ref width, ref height);
            Assert.Equal(new short[] { 201, 0, 160 }, new[] { ports[0].connectionId(), shape, width });
            file.closeDatabase();
        }

        /// <summary>QvDpLwPointsArrayToList and UpdateQvDpLwPointsDpAdj: fan speed from a pressure point and pressure from a fan speed.</summary>
        [Fact]
        public void FlowCalculatorFindsTheAdjustmentPositionOfAPressurePoint()
        {
            var file = Open(database);
            Assert.True(file.fetchEqualRec(SupplyAirDevice, "SD-125"));
            var item = new CProductSearchItem();
            foreach (ADpCurves c in file.getStructArray(1652, typeof(ADpCurves)))
                item.addAdjustmentCurve(c.a, c.Qv, c.Dp);
            var calculator = new CFlowProductCalculator();
            Assert.True(new CProductSearch().getAsFlowProduct(ref item, ref calculator));

            float dp = 0, position = 0;
            Assert.True(calculator.getDpTotAtAdjPos((processId)10, 0.03f, 3f, ref dp));
            Assert.Equal((32.5f + 85f) / 2 / 4, dp, 3);
            Assert.True(calculator.getAdjPos((processId)10, 0.03f, dp, ref position, false));
            Assert.Equal(3f, position, 3);
            Assert.False(calculator.getAdjPos((processId)10, 0.03f, 500f, ref position, false));
            file.closeDatabase();
        }
    }
}
