namespace SyveRia.Enums
{
    /// <summary>
    /// How fast a cell value drops level by level away from the external wall.
    /// </summary>
    public enum FadingValueType
    {
        NoDrop,
        Linear,
        LowDrop,
        MediumLowDrop,
        MediumDrop,
        HighDrop,
    }
}
