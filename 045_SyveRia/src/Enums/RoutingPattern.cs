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
    }
}
