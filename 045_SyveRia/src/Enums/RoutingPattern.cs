/*
 * Layout patterns for a route. Serpentine is an alias of Meander, Inwards and SPIRAL_IN of
 * InwardSpiral, and Outwards of Spiral (2).
 */
namespace SyveRia.Enums
{
    public enum RoutingPattern
    {
        Rows,
        DoubleRow,
        Spiral,
        LRows,
        None,
        Auto,
        Grid,
        Meander,
        InwardSpiral,
        Single,
        GALLERY_SINGLE,
        GALLERY_DOUBLE,
        PressureBalance,
        Serpentine = Meander,
        Inwards = InwardSpiral,
        SPIRAL_IN = InwardSpiral,
        Outwards = Spiral,
    }
}
