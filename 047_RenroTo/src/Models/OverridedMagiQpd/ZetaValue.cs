// A zeta (loss coefficient) row for a code and size, and its conversion to and from the CZeta_Value records.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RenroTo.Models.OverridedMagiQpd
{
    /// <summary>
    /// Converts zeta rows to and from CZeta_Value records, keeping Size and the zeta value and
    /// turning Code between text and ASCII bytes.
    /// </summary>
    public class ZetaValue
    {
        public string Code { get; set; }
        public short Size { get; set; }
        public float Zeta { get; set; }

        public static List<ZetaValue> ConvertFromCZetaValues(List<CZeta_Value> values)
        {
            // A null Code gives an empty string, and trailing zero bytes and spaces are cut, so
            // "AB" followed by two zero bytes reads as "AB".
            return values.Select(v => new ZetaValue
            {
                Code = v.Code == null ? string.Empty : Encoding.ASCII.GetString(v.Code).TrimEnd('\0', ' '),
                Size = v.Size,
                Zeta = v.Zeta_value
            }).ToList();
        }

        public static List<CZeta_Value> ConvertToCZetaValues(List<ZetaValue> values)
        {
            // A null list or a null Code gives an empty result, and no padding is added to the
            // bytes.
            return (values ?? new List<ZetaValue>()).Select(v => new CZeta_Value
            {
                Code = Encoding.ASCII.GetBytes(v.Code ?? string.Empty),
                Size = v.Size,
                Zeta_value = v.Zeta
            }).ToList();
        }
    }
}
