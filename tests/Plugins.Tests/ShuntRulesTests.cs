// Tests of the shunt rules the shunt commands rest on: how a recalculated shunt is brought into the drawing, and the primary flow.
using System.Collections.Generic;
using BelviLix.Plugins;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Services;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// Only UpdateShuntUnit and ReplaceShuntUnit record anything. The other overrides return null
    /// or false, or do nothing, so the tests reach only UpdateSingleShunt, UpdateMultipleShunts and
    /// PrimaryCircuit.CalculateFlow.
    /// </summary>
    public class ShuntRulesTests
    {
        /// <summary>A platform that records which drawing operation the rule chose.</summary>
        class DrawingShunts : ShuntService
        {
            /// <summary>
            /// This sets what both recorded operations return, so a test can drive the failing
            /// path.
            /// </summary>
            public bool Succeeds = true;
            /// <summary>
            /// This stays null while neither operation has run, and otherwise holds the name of the
            /// last one.
            /// </summary>
            public string Done;

            public override bool UpdateShuntUnit(Shunt belviLixShunt, Shunt updatedShunt) { Done = "update"; return Succeeds; }
            public override bool ReplaceShuntUnit(Shunt belviLixShunt, Shunt updatedShunt) { Done = "replace"; return Succeeds; }
            public override bool InsertShunt(Shunt shunt) => false;
            public override PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2, List<string> systemIds) => null;
            public override SecondaryCircuit ReadSecCircuitPipeData(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2) => null;
            public override double? ReadPrimCircuitPipeData(List<BelviLixProjectSystem> systems) => null;
            public override void UpdateShuntData(ref Shunt shunt, List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2) { }
            public override void UpdateShuntPressureReq(ref Shunt shunt, double? primaryPressure) { }
        }

        static Shunt Unit(string model, string parameters, string userCode) =>
            new Shunt { GeometryModelID = model, QModelParams = parameters, UserCode = userCode };

        [Fact]
        public void ARecalculatedShuntIsUpdatedInPlaceOnlyWhenItIsTheSameProduct()
        {
            var drawing = new DrawingShunts();
            Shunt placed = Unit("PRU-2", "D=25;SID=L", "SH1");

            // Here only the order of the parameters and a space differ, and the result is -2 with
            // nothing done. So the rule does not count a reordering of the same parameters as a
            // change.
            Assert.Equal(-2, drawing.UpdateSingleShunt(placed, Unit("PRU-2", "SID=L; D=25", "SH1"), out _));
            Assert.Null(drawing.Done);

            // Here only the user code differs, SH1 against SH2, and the result is 3 with the unit
            // updated in place.
            Assert.Equal(3, drawing.UpdateSingleShunt(placed, Unit("PRU-2", "D=25;SID=L", "SH2"), out _));
            Assert.Equal("update", drawing.Done);

            // Here D changes from 25 to 32, which gives 2 and a replaced unit.
            Assert.Equal(2, drawing.UpdateSingleShunt(placed, Unit("PRU-2", "D=32;SID=L", "SH1"), out _));
            Assert.Equal("replace", drawing.Done);

            drawing.Succeeds = false;
            // A different model, PRL-2, is given while both operations fail. The result list holds
            // -1, one entry for the one pair of shunts.
            Assert.Equal(new List<int> { -1 }, drawing.UpdateMultipleShunts(new List<Shunt> { placed }, new List<Shunt> { Unit("PRL-2", "D=25;SID=L", "SH1") }));
        }

        [Fact]
        public void ThePrimaryFlowCarriesTheSecondaryCircuitsHeat()
        {
            // As a worked case, the secondary side carries 0.5 l/s over 60 − 40 = 20 K. With the
            // primary difference of 80 − 40 = 40 K, the primary flow is 0.5 × 20 / 40 = 0.25 l/s.
            var primary = new PrimaryCircuit { TempSupply = "80", TempReturn = "40" };
            primary.CalculateFlow(new SecondaryCircuit { Flow_ls = 0.5, TempSupply = "60", TempReturn = "40" });
            Assert.Equal(0.25, primary.Flow_ls, 6);

            // Without a primary temperature difference the secondary flow is taken as it is.
            primary = new PrimaryCircuit { TempSupply = "60", TempReturn = "60" };
            // Here the primary supply equals the return, so the difference is 0, and the secondary
            // flow of 0.5 is kept rather than dividing by zero.
            primary.CalculateFlow(new SecondaryCircuit { Flow_ls = 0.5, TempSupply = "60", TempReturn = "40" });
            Assert.Equal(0.5, primary.Flow_ls, 6);
        }
    }
}
