/*
 * Supplies a dialog request handler and a direct ShowDialog that takes text, title, buttons and
 * icon and returns the pressed button.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Models.Events;

namespace BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs
{
    public interface IDialogRequestHandlerProvider
    {
        public DialogRequestHandler DialogRequestHandler { get; }

        public DialogResult ShowDialog(
            string text,
            string title,
            DialogButtons buttons,
            DialogIconType iconType);
    }
}
