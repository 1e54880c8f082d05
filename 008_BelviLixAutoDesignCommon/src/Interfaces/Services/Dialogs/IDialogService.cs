/*
 * Shows a dialog for an exception, or for a message whose level defaults to Info, and returns the
 * chosen button. It also shows an about dialog and raises a request event.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Models.Events;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs
{
    /// <summary>
    /// Same type that providers expose, so they can subscribe to OnDialogRequest.
    /// </summary>
    public delegate void DialogRequestHandler(object sender, DialogRequestArgs args);

    public interface IDialogService
    {
        DialogResult ShowDialog(IMADException exception);

        DialogResult ShowDialog(string message, ErrorLevel level = ErrorLevel.Info);
        void ShowAboutDialog();

        event DialogRequestHandler OnDialogRequest;
    }
}
