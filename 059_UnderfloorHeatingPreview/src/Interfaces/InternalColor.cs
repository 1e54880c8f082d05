/*
 * Colour names that GraphicsShape uses for its fill colour and _strock_color, independent of any
 * drawing library. None comes first, so an unset field holds None.
 */
namespace UnderfloorHeating.Preview.Interfaces
{
    public enum InternalColor
    {
        None,
        Blue,
        DarkBlue,
        LightBlue,
        CornflowerBlue,
        DarkGray,
        LightGray,
        Black,
        Chartreuse,
        Green,
        DarkGreen,
        DarkSeaGreen,
        LightGreen,
        LimeGreen,
        MediumSeaGreen,
        GreenYellow,
        LawnGreen,
        Red,
        Pink,
        Orange,
        Aqua,
        White
    }
}
