// Builds the flow-product search item of an air device from its adjustment curves, pressure exponent and connection size.
using System;
using MagiQpdSrv;
using RenroTo.Models;
using RenroTo.Models.OverridedMagiQpd;

namespace RenroTo.Utils
{
    /// <summary>
    /// Builds a new search item for the element from three optional attributes. Each attribute that
    /// is missing, unset or of another shape is skipped, and its field keeps its default. A
    /// productSearch passed in is reused; a null one is replaced with a new one. productSearchItem
    /// is always replaced, so any item passed in is dropped.
    /// </summary>
    public class SearchItemRetriever
    {
        public void GetSearchItem(BaseElement element, ref CProductSearch productSearch, ref CProductSearchItem productSearchItem,
            bool spigotsValidationRequested, bool withUpdateBeforeSave)
        {
            productSearch = productSearch ?? new CProductSearch();
            productSearchItem = new CProductSearchItem();

            ProductAttribute exponent;
            if (element.TryGetAttribute((short)eaid.AttributeID.QPDAIREXPONENT, out exponent) && exponent.IsValueSet)
            {
                productSearchItem.dpExponent = Convert.ToSingle(exponent.Value);
            }

            ProductAttribute dimData;
            if (element.TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.AIR_DEVICE_DIM_DATA)), out dimData)
                && dimData.GetValue<object>() is AirDeviceDimData airDimData && airDimData.d1 > 0)
            {
                // Area in square metres, with the dimensions taken as millimetres. When d2 > 0 the
                // connection is rectangular: 200 × 100 / 1e6 = 0.02. Otherwise d1 is a diameter:
                // 160 gives π·0.16²/4 ≈ 0.0201.
                productSearchItem.connectionArea = airDimData.d2 > 0
                    ? airDimData.d1 * airDimData.d2 / 1e6f
                    : (float)(Math.PI * Math.Pow(airDimData.d1 / 1000.0, 2) / 4.0);
            }

            ProductAttribute curves;
            if (element.TryGetAttribute(CommonUtils.GetName(new ByAIDPath(AttributeID.ADPCURVES)), out curves) && curves.GetValue<object[]>() != null)
            {
                // Curves are added in array order. Entries that are neither ADpCurves nor
                // CaDpCurves are passed over without notice.
                foreach (object curve in curves.GetValue<object[]>())
                {
                    if (curve is ADpCurves adp)
                        productSearchItem.addAdjustmentCurve(adp.a, adp.Qv, adp.Dp);
                    else if (curve is CaDpCurves cadp)
                        productSearchItem.addAdjustmentCurve(cadp.a, cadp.Qv, cadp.Dp);
                }
            }
        }
    }
}
