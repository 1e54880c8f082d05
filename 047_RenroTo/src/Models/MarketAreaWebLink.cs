// The web link and the local product code of an element in one market area (country).
namespace RenroTo.Models
{
    public class MarketAreaWebLink
    {
        public short MarketAreaWeblinkShort { get; set; }

        public string MarketAreaWeblinkString { get; set; }

        public string Country { get; set; }

        public short MarketAreaCodeShort { get; set; }

        public string MarketAreaCodeString { get; set; }

        public string WebLink { get; set; }

        public string Code { get; set; }

        public bool MarketAreaInUse { get; set; }
    }
}
