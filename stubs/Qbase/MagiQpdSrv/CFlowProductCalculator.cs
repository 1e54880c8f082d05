// Stand-in for the MagiQpdSrv library's flow calculator: pressure drop and adjustment position of an adjustable flow product from its curves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MagiQpdSrv
{
    /// <summary>
    /// Each adjustment position a has a curve Dp(Qv) = Dpref * (Qv / Qvref)^n through its reference
    /// point. Between positions the pressure drop is interpolated linearly in a. Total pressure is
    /// static pressure plus the dynamic pressure rho/2 * (Qv / A)^2 at the outlet.
    /// </summary>
    public class CFlowProductCalculator
    {
        internal struct Curve
        {
            public Curve(float a, float qv, float dp)
            {
                A = a;
                Qv = qv;
                Dp = dp;
            }

            public readonly float A;
            public readonly float Qv;
            public readonly float Dp;
        }

        List<Curve> curves = new List<Curve>();
        double exponent = 2;
        double area;

        internal void Load(CProductSearchItem item)
        {
            curves = item.Curves.Where(c => c.Qv > 0 && c.Dp > 0).OrderBy(c => c.A).ToList();
            exponent = item.dpExponent;
            area = item.connectionArea;
        }

        /// <summary>Total pressure drop at the flow and adjustment position. Outside the curves' range
        /// the nearest end curve gives the value and the result is false.</summary>
        public bool getDpTotAtAdjPos(processId process, float qv, float adjustmentPosition, ref float dpTot)
        {
            if (!IsKnown(process) || curves.Count == 0)
                return false;
            if (adjustmentPosition <= curves[0].A || curves.Count == 1)
            {
                dpTot = (float)DpAt(curves[0], qv);
                return adjustmentPosition == curves[0].A;
            }

            for (int i = 0; i + 1 < curves.Count; i++)
            {
                var low = curves[i];
                var high = curves[i + 1];
                if (adjustmentPosition <= high.A)
                {
                    double t = (adjustmentPosition - low.A) / (double)(high.A - low.A);
                    dpTot = (float)(DpAt(low, qv) + t * (DpAt(high, qv) - DpAt(low, qv)));
                    return true;
                }
            }

            dpTot = (float)DpAt(curves[curves.Count - 1], qv);
            return false;
        }

        /// <summary>
        /// Adjustment position at which the product gives the total pressure drop at the flow. False
        /// when the point lies outside the curves, unless extrapolation from the two nearest end
        /// curves is allowed.
        /// </summary>
        public bool getAdjPos(processId process, float qv, float dpTot, ref float adjustmentPosition, bool allowExtrapolation)
        {
            if (!IsKnown(process) || curves.Count == 0)
                return false;
            var dps = curves.Select(c => DpAt(c, qv)).ToList();
            if (curves.Count == 1)
            {
                if (Math.Abs(dps[0] - dpTot) > 1e-6 * Math.Max(1.0, Math.Abs(dpTot)))
                    return false;
                adjustmentPosition = curves[0].A;
                return true;
            }

            for (int i = 0; i + 1 < curves.Count; i++)
            {
                double low = Math.Min(dps[i], dps[i + 1]);
                double high = Math.Max(dps[i], dps[i + 1]);
                if (dpTot >= low && dpTot <= high)
                {
                    adjustmentPosition = Interpolate(i, dps, dpTot);
                    return true;
                }
            }

            if (!allowExtrapolation)
                return false;
            bool belowFirst = Math.Abs(dpTot - dps[0]) < Math.Abs(dpTot - dps[dps.Count - 1]);
            adjustmentPosition = Interpolate(belowFirst ? 0 : dps.Count - 2, dps, dpTot);
            return true;
        }

        public bool dpStToDpTot(processId process, float qv, float dpSt, ref float dpTot)
        {
            if (!IsKnown(process))
                return false;
            dpTot = (float)(dpSt + DynamicPressure(qv));
            return true;
        }

        public bool dpTotToDpSt(processId process, float qv, float dpTot, ref float dpSt)
        {
            if (!IsKnown(process))
                return false;
            dpSt = (float)(dpTot - DynamicPressure(qv));
            return true;
        }

        float Interpolate(int i, List<double> dps, float dpTot)
        {
            if (dps[i + 1] == dps[i])
                return curves[i].A;
            double t = (dpTot - dps[i]) / (dps[i + 1] - dps[i]);
            return (float)(curves[i].A + t * (curves[i + 1].A - curves[i].A));
        }

        double DpAt(Curve c, float qv) => c.Dp * Math.Pow(Math.Max(qv, 0f) / c.Qv, exponent);

        double DynamicPressure(float qv)
        {
            if (area <= 0)
                return 0;
            double velocity = qv / area;
            return 0.5 * AirDensity * velocity * velocity;
        }

        const double AirDensity = 1.2; // kg/m³

        static bool IsKnown(processId process) => process == processId.processAir;
    }
}
