// Flow calculations of the Excel export: the kv value of a flow and pressure drop.
using System;

namespace MCDatabaseExcelTransferManager.Utils
{
    public static class Calculation
    {
        /// <summary>kv in m3/h at 1 bar, from a flow in l/s and a pressure drop in Pa.</summary>
        public static void CalculateKv_ByQvAndDp(out double kv, float qv, float dp)
        {
            kv = qv * 3.6 / Math.Sqrt(dp / 1e5);
        }

        public static bool IsNaNOrInfinity(this double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value);
        }
    }
}
