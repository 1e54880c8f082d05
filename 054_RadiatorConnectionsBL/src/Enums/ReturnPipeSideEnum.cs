/*
 * Says whether there is a return pipe and, if there is, on which side.
 */
namespace RadiatorConnections.BL.Enums
{
    public enum ReturnPipeSideEnum
    {
        NoReturn,
        OnLeft,
        OnRight
    }
}
