using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Models.Events;
using System;
using System.Windows.Forms;
using DialogResult = BelviLix.AutoDesign.Common.Enums.DialogResult;

namespace BelviLix.AutoDesign.Common.Forms.Services.Dialogs
{
    /// <summary>
    /// Implementation of dialog provider which utilize windows forms as backend.
    /// </summary>
    public class FormsDialogProvider : IFormsDialogProvider, IDialogRequestHandlerProvider
    {
        /// <summary>
        /// Default title which is used when title is not provided.
        /// </summary>
        private const string DefaultTitle = "BelviLix Automatic Design";

        /// <summary>
        /// <inheritdoc cref="IDialogProvider.ShowDialog(string, string, DialogButtons, DialogIconType)"/>
        /// </summary>
        public DialogResult ShowDialog(string text, string caption, DialogButtons buttons, DialogIconType icon)
        {
            // Whitespace-only text is rejected like null, and ArgumentNullException is thrown for
            // both cases.
            if (string.IsNullOrWhiteSpace(text))
                throw new ArgumentNullException(nameof(text));

            // A blank or missing caption is replaced by DefaultTitle.
            if (string.IsNullOrWhiteSpace(caption))
                caption = DefaultTitle;

            // The Windows Forms result is mapped back to the module's own DialogResult enum, so
            // callers never see System.Windows.Forms types.
            return MessageBox.Show(
                text,
                caption,
                buttons.ToMessageBoxButtons(),
                icon.ToMessageBoxIcon()).ToMADDialogResult();
        }

        /// <summary>
        /// <inheritdoc cref="IDialogRequestHandlerProvider.DialogRequestHandler"/>
        /// </summary>
        public DialogRequestHandler DialogRequestHandler => new DialogRequestHandler(HandleDialogRequest);

        /// <summary>
        /// Dialog request handler core logic which responsible for realizing up all the dialog request.
        /// </summary>
        /// <param name="sender">Reference to request sender.</param>
        /// <param name="args">Dialog request arguments.</param>
        public void HandleDialogRequest(object sender, DialogRequestArgs args)
        {
            if (args == null)
                throw new ArgumentNullException(nameof(args));

            // Locking on the request object makes handlers that share the same args instance show
            // its dialog one at a time.
            lock (args)
            {
                try
                {
                    // The user's choice goes back in the request, where DialogService reads it.
                    args.Result = ShowDialog(args.Text, args.Title, args.Buttons, args.IconType);
                }
                finally
                {
                    // Handled is set even when ShowDialog throws, for example on a blank text, so
                    // the request is always marked handled while the exception still propagates.
                    args.Handled = true;
                }
            }
        }
    }
}
