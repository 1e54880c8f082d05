namespace SyveRia.Enums
{
    /// <summary>
    /// The turn a route makes at a cell, relative to its running direction.
    /// </summary>
    public enum Direction
    {
        None,
        Forward,
        Left,
        Right,
        Stay,
    }
}
