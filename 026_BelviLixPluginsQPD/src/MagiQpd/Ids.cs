// Class and attribute ids of the product database by name (BelviLix.Plugins.MagiQpd), read by QPDManager through reflection on the field name.
namespace BelviLix.Plugins.MagiQpd
{
    /// <summary>Database class ids by dictionary class name (the Class of a product).</summary>
    public sealed class cid
    {
        public const uint dSupplyType = 4477761;
        public const uint dExtractType = 4474177;
        public const uint dOutdoorType = 4476737;
        public const uint dExhaustType = 5784897;
        public const uint dFlowDamperType = 4474433;
        public const uint dFireDamperType = 4610113;
        public const uint dSilencerType = 5462081;
        public const uint dFanType = 4277825;
        public const uint CoolingBeamType = 4342595;
    }

    /// <summary>Attribute ids of the localised descriptions and product codes, by name and area.</summary>
    public sealed class aid
    {
        public const short DescriptionSWE = 9551;
        public const short DescriptionGBR = 9552;
        public const short ProductCodeALL = 1562;
    }
}
