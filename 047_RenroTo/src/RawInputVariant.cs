// The attribute-name look-up under the name that two variant files import it by (using eaid = RenroTo.RawInputVariant).
using RenroTo.Models;

namespace RenroTo
{
    public static class RawInputVariant
    {
        public static string GetMCName(short attributeId)
        {
            return eaid.GetMCName(attributeId);
        }
    }
}
