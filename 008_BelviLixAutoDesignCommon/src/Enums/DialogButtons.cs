/*
 * Button sets that a dialog can offer, passed to ShowDialog.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum DialogButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel,
    }
}
