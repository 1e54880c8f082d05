using BelviLix.Plugins.Models.Shunt;
using Xunit;

namespace BelviLix.Tests
{
    public class ShuntTests
    {
        [Fact]
        public void BalancingValveKvFollowsThePressureLeftOverTheControlValve()
        {
            var shunt = new Shunt
            {
                PrimCircuit = new PrimaryCircuit { Flow_ls = 0.5, DrivingPressure_Pa = 35000 },
                CValve = new ControlValve { PressureDropKpa = 10 },
                BValve = new BalancingValve()
            };

            // 0.5 l/s over 35 - 10 = 25 kPa: Kv = 36 * 0.5 / 5.
            shunt.CalculateBValveKV(shunt);
            Assert.Equal(3.6, shunt.BValve.KV, 6);

            // A control valve in another position leaves the balancing valve as it is.
            shunt.BValve.KV = 0;
            shunt.CValve.Position = 1;
            shunt.CalculateBValveKV(shunt);
            Assert.Equal(0, shunt.BValve.KV);
        }

        [Fact]
        public void OnlyAGalbenixPr2ShuntIsTakenAsOneWithoutMainPump()
        {
            const string noMainPump = "{\"main_pump\":\"0\"}";
            Assert.True(new Shunt { Manufacturer = "Galbenix", ProductCode = "PRU-2-25", CalcToolData = noMainPump }.IsGalbenixShuntWithoutMainPump());
            // Another maker's calculation data with the same entry does not make its shunt one.
            Assert.False(new Shunt { Manufacturer = "Elmevik", ProductCode = "ESK-25", CalcToolData = noMainPump }.IsGalbenixShuntWithoutMainPump());
        }
    }
}
