// Stand-in for the MagiQpdSrv library's product search: hands a found product over to the flow calculator.
using System.Collections.Generic;
using System.Linq;

namespace MagiQpdSrv
{
    /// <summary>
    /// A product as the search found it: the pressure curves of its adjustment positions, the
    /// exponent of its pressure law and the area of its outlet.
    /// </summary>
    public class CProductSearchItem
    {
        internal readonly List<CFlowProductCalculator.Curve> Curves = new List<CFlowProductCalculator.Curve>();

        /// <summary>Exponent n of the pressure law Dp = Dpref * (Qv / Qvref)^n.</summary>
        public float dpExponent = 2f;

        /// <summary>Outlet area in m², for the dynamic pressure; 0 when static and total pressure are the same.</summary>
        public float connectionArea;

        /// <summary>Adds the curve of one adjustment position through its reference point (flow, total pressure drop).</summary>
        public void addAdjustmentCurve(float adjustmentPosition, float qvRef, float dpTotRef)
        {
            Curves.Add(new CFlowProductCalculator.Curve(adjustmentPosition, qvRef, dpTotRef));
        }
    }

    public class CProductSearch
    {
        /// <summary>The discipline of a part class: air devices and dampers (2xx) are ventilation, the others piping.</summary>
        public static disciplineId disciplineOfPartClass(partClassId partClass)
        {
            int id = (int)partClass;
            return id == 0 ? disciplineId.noneId : id >= 200 && id < 300 ? disciplineId.ventilationId : disciplineId.pipingId;
        }

        /// <summary>
        /// Loads the item into the calculator (a new one when null). False when the item has no
        /// curve with a positive reference flow and pressure.
        /// </summary>
        public bool getAsFlowProduct(ref CProductSearchItem item, ref CFlowProductCalculator calculator)
        {
            if (item == null || !item.Curves.Any(c => c.Qv > 0 && c.Dp > 0))
                return false;
            calculator = calculator ?? new CFlowProductCalculator();
            calculator.Load(item);
            return true;
        }
    }
}
