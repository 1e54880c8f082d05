/*
 * UI technologies a dialog can be shown with, or none.
 */
namespace BelviLix.AutoDesign.Common.Enums
{
    public enum DialogTechType
    {
        None,
        Forms,
        Wpf,
        Console,
        Custom
    }
}
