// The attribute sets (datasets) that a product type offers for copying, export and import.
namespace RenroTo.Models
{
    public enum Dataset
    {
        Basic,
        Descriptions,
        Websites,
        LocalCodes,
        Family,
        ConnectionSizes,
        DiagramLimits,
        VirtualDiagramLimits,
        Pressure,
        Sound,
        Power,
        CopyMinimum,
        ForcedAttributes
    }
}
