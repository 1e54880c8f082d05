namespace SyveRia.Enums
{
    /// <summary>
    /// Area filling pattern used when covering a room with pipe.
    /// </summary>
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
        Serpentine = Meander,
        InwardSpiral,
        Inwards = InwardSpiral,
        SPIRAL_IN = InwardSpiral,
        Outwards = Spiral,
        Single,
        GALLERY_SINGLE,
        GALLERY_DOUBLE,
        PressureBalance,
    }
}
