/*
 * Handles a parameter string stored as semicolon-separated name=value pairs in an element
 * attribute. GetQmodelParams returns that attribute only when it holds a non-empty value. GetValue
 * parses one number from it, and CopyQmodelParams overwrites matching pairs of one element with
 * those of another.
 */
using RenroTo.Models;

using System;
using System.Globalization;
using System.Linq;

namespace RenroTo.Utils
{
    public static class QmodelParams
    {
        public static ProductAttribute GetQmodelParams(BaseElement baseElement)
        {
            ProductAttribute attribute = null;
            if (baseElement == null || !baseElement.TryGetAttribute(CommonUtils.GetName(new { eaid.CMDQMODEL_PARAMETERS }), out attribute) || attribute.GetValue<string>() == string.Empty || attribute.GetValue<string>() == null)
            {
                return null;
            }

            return attribute;
        }

        public static void CopyQmodelParams(BaseElement fromElement, BaseElement toElement)
        {
            // Both elements must already have a value, and no new pairs are added. Each source
            // pair replaces the first target pair with the same text before '=', and the target
            // order is kept: copying "a=1;b=2" onto "b=5;c=7" gives "b=2;c=7".
            if (!fromElement.Attributes["QModelParams"].IsValueSet || !toElement.Attributes["QModelParams"].IsValueSet)
            {
                return;
            }

            var fromQmodelParams = fromElement.Attributes["QModelParams"].GetValue<string>().Split(';');
            var toQmodelParams = toElement.Attributes["QModelParams"].GetValue<string>().Split(';');
            foreach (var fromParam in fromQmodelParams)
            {
                for (int i = 0; i < toQmodelParams.Length; i++)
                {
                    if (fromParam.Split('=')[0].Equals(toQmodelParams[i].Split('=')[0]))
                    {
                        toQmodelParams[i] = fromParam;
                        break;
                    }
                }
            }

            toElement.Attributes["QModelParams"].SetValue(String.Join(";", toQmodelParams));
        }

        public static float GetValue(ProductAttribute qmodelParams, string paramName)
        {
            float value = 0;
            // Returns 0 when no entry starts with paramName followed by '=', or when its text
            // fails to parse. Parsing uses the invariant culture, so "w=2.5;h=3" with "h" gives 3.
            if (qmodelParams.GetValue<string>().Contains(paramName + "="))
            {
                var qmodelParamArray = qmodelParams.GetValue<string>().Split(';');
                foreach (var qmodelParam in qmodelParamArray)
                {
                    if (qmodelParam.StartsWith(paramName + "="))
                    {
                        float.TryParse(qmodelParam.Substring(qmodelParam.IndexOf('=') + 1), NumberStyles.Any, CultureInfo.InvariantCulture, out value);
                        break;
                    }
                }
            }

            return value;
        }
    }
}
