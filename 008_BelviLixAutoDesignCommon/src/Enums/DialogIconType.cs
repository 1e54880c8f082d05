/*
 * Dialog icon choices with explicit values in steps of 0x10; None is zero.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum DialogIconType
    {
        None = 0x0,
        Error = 0x10,
        Question = 0x20,
        Warning = 0x30,
        Information = 0x40
    }
}
