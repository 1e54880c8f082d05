/*
 * The button a dialog returns, as given back by each ShowDialog method.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum DialogResult
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
    }
}
