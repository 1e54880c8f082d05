/*
 * Kinds of shared data. Besides None, only connection info exists.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum DataShareContext
    {
        None,
        ConnectionInfo,
    }
}
