/*
 * Shows dialogs by raising the OnDialogRequest event instead of drawing any UI itself.
 * Subscribers, taken from an optional handler provider at construction or added later, fill in the
 * result on the shared args. Exception dialogs are skipped when the GUI is disabled in
 * configuration or the exception's status does not call for action. After a dialog, the
 * exception's status is set to Successful, or to Failed if a handler throws. Message dialogs
 * always offer a single OK button, use the current app title, and pick an icon from the error
 * level.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Exceptions;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Configuration;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Models.Events;
using BelviLix.AutoDesign.Common.Services.Configuration;
using System;

namespace BelviLix.AutoDesign.Common.Services.Dialogs
{
    public class DialogService : IDialogService
    {
        public DialogService(IRuntimeService runtime, IUIConfigurationService configuration)
            : this(runtime, configuration, null)
        {
        }

        public DialogService(IRuntimeService runtime, IUIConfigurationService configuration, IDialogRequestHandlerProvider handler)
        {
            Configuration = configuration;
            Runtime = runtime;

            // A provider whose handler is null, such as DoNothingService, leaves the event with no
            // subscribers, so dialogs return whatever args.Result already holds.
            if(handler != null && handler.DialogRequestHandler != null)
            {
                OnDialogRequest += handler.DialogRequestHandler;
            }
        }

        private IUIConfigurationService Configuration { get; }
        private IRuntimeService Runtime { get; }

        public DialogResult ShowDialog(IMADException exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            if (!Configuration.IsGUIEnabled)
            {
                return DialogResult.None;
            }

            // The status check keeps an exception that no longer calls for action from being shown
            // a second time.
            if (!exception.ShowExceptionStatus.IsActionRequired())
            {
                return DialogResult.None;
            }

            try
            {
                var result = ShowDialog($"{exception.ErrorCode} {exception.FriendlyMessage}", exception.Level);
                // The status is updated only after every handler has returned. A throwing handler
                // marks the exception Failed and the error is rethrown to the caller.
                exception.ShowExceptionStatus = HandleErrorStatus.Successful;
                return result;
            }
            catch (Exception)
            {
                exception.ShowExceptionStatus = HandleErrorStatus.Failed;
                throw;
            }
        }

        public DialogResult ShowDialog(string message, ErrorLevel level = ErrorLevel.Info)
        {
            var args = new DialogRequestArgs
            {
                Buttons = DialogButtons.OK,
                Title = Runtime.CurrentApp.Title,
                Text = message,
                IconType = EnumExtensions.ToDialogIconType(level)
            };
            return InvokeOnDialogRequest(args);
        }

        public void ShowAboutDialog()
        {
        }

        /// <summary>
        /// Handlers run one after another on the same args object. Whichever handler writes Result
        /// last decides the returned value.
        /// </summary>
        private DialogResult InvokeOnDialogRequest(DialogRequestArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            if (_OnDialogRequest != null)
            {
                foreach (Delegate handler in _OnDialogRequest.GetInvocationList())
                {
                    ((DialogRequestHandler)handler)(this, args);
                }
            }

            return args.Result;
        }

        public event DialogRequestHandler _OnDialogRequest;
        /// <summary>
        /// Adding or removing through OnDialogRequest edits the same invocation list as
        /// _OnDialogRequest.
        /// </summary>
        public event DialogRequestHandler OnDialogRequest
        {
            add { _OnDialogRequest += value; }
            remove { _OnDialogRequest -= value; }
        }
    }
}
