/*
 * Event data for a dialog request: icon, title, text and buttons go in, and a handler fills Result
 * and marks Handled.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Models.Events
{
    internal class DialogRequestArgs : EventArgs
    {
        #region Properties

        /// <summary> Whether the dialog request was already handled. </summary>
        public bool Handled { get; set; }

        public DialogIconType IconType { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }

        public DialogButtons Buttons { get; set; }

        public DialogResult Result { get; set; }

        #endregion
    }
}
