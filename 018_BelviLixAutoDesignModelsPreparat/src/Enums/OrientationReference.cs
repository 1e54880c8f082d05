namespace BelviLix.AutoDesign.Models.Preparations.Enums
{
    /// <summary>
    /// Which outlines of a space set its routing coordinate system.
    /// </summary>
    public enum OrientationReference
    {
        RoomBoundaries,
        ExternalWalls,
        AllRooms
    }
}
