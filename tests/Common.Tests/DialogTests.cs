/*
 * The test resolves the dialog service from the shared container and shows an info message on its
 * own STA thread. A timer on that thread finds the open form, records every text in its control
 * tree and closes it with OK. The test then checks the caption and button texts and the returned
 * result.
 */
using System.Threading;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Services;
using Xunit;
using Forms = System.Windows.Forms;

namespace Common.Tests
{
    [Collection("Common")]
    public class DialogTests
    {
        [Fact]
        public void Dialog_request_goes_to_the_forms_provider()
        {
            string shownText = null;
            DialogResult result = DialogResult.None;
            var thread = new Thread(() =>
            {
                // Stands in for the user: closes the message box once it is open.
                var timer = new Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (Forms.Form form in Forms.Application.OpenForms)
                    {
                        shownText = string.Join("|", Texts(form));
                        // Setting DialogResult on a modal form closes it, so ShowDialog returns.
                        form.DialogResult = Forms.DialogResult.OK;
                        timer.Stop();
                        break;
                    }
                };
                timer.Start();
                result = DIContainer.Instance.Resolve<IDialogService>().ShowDialog("Routing reached WinForms", ErrorLevel.Info);
            });
            // WinForms dialogs need a single-threaded apartment thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Join returns false if the box is still open after 30 seconds.
            Assert.True(thread.Join(30000));
            // The message box carries the running app's title as its caption and the OK button asked for.
            Assert.Equal("Common Tests|OK", shownText);
            Assert.Equal(DialogResult.OK, result);
        }

        /// <summary>
        /// Yields the control's text, then its children's texts depth first, so the form caption
        /// comes first, as in "Common Tests|OK".
        /// </summary>
        private static System.Collections.Generic.IEnumerable<string> Texts(Forms.Control control)
        {
            yield return control.Text;
            foreach (Forms.Control child in control.Controls)
                foreach (var text in Texts(child)) yield return text;
        }
    }
}
