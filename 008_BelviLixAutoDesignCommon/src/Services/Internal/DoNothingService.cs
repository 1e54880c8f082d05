/*
 * A null-object provider. It exposes null log and dialog handlers so that consumers subscribe
 * nothing, and its ShowDialog always answers DialogResult.None.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;

namespace BelviLix.AutoDesign.Common.Services.Internal
{
    internal class DoNothingService : INewLogEntryHandlerProvider, IDialogRequestHandlerProvider
    {
        public NewLogEntryHandler NewLogEntryHandler => null;

        public DialogRequestHandler DialogRequestHandler => null;

        public DialogResult ShowDialog(string text, string title, DialogButtons buttons, DialogIconType iconType) => DialogResult.None;
    }
}
