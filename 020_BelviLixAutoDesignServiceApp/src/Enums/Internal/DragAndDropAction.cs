/*
 * Names the action a drag-and-drop triggers; None is the zero default.
 */
namespace BelviLix.AutoDesign.ServiceApp.Enums.Internal
{
    internal enum DragAndDropAction
    {
        None,
        FileConversion
    }
}
