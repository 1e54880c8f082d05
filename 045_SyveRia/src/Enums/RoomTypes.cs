/*
 * Room shape categories. Rectangle is 0, so it is the default value.
 */
namespace SyveRia.Enums
{
    public enum RoomTypes
    {
        Rectangle,
        LShape,
    }
}
