/*
 * Declares four result values; None is 0, so it is the default.
 */
namespace RadiatorConnections.UI.Enums
{
    public enum ResultType
    {
        None,
        Cancel,
        Accept,
        Original
    }
}
