// Flow calculations on the adjustment curves of an element.
using MagiQpdSrv;
using RenroTo.Models;

namespace RenroTo.Utils
{
    public static class CalculationUtils
    {
        /// <summary>
        /// The adjustment position at which the element gives the pressure drop dp at the flow qv; dp is a total
        /// pressure when isTotal is set, else a static one. 0 when the element has no usable curves.
        /// </summary>
        public static float GetAdjustmentsForQvDpLwPoints(BaseElement element, float qv, float dp, bool isTotal)
        {
            CProductSearch productSearch = null;
            CProductSearchItem productSearchItem = null;
            new SearchItemRetriever().GetSearchItem(element, ref productSearch, ref productSearchItem, false, false);
            CFlowProductCalculator calculator = new CFlowProductCalculator();
            if (!productSearch.getAsFlowProduct(ref productSearchItem, ref calculator))
                return 0f;
            float dpTot = dp;
            if (!isTotal)
                calculator.dpStToDpTot(processId.processAir, qv, dp, ref dpTot);
            float adjustment = 0f;
            calculator.getAdjPos(processId.processAir, qv, dpTot, ref adjustment, true);
            return adjustment;
        }
    }
}
