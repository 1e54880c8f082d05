/*
 * Event data for a dialog request. A handler sets Handled and Result.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;

namespace BelviLix.AutoDesign.Common.Models.Events
{
    public class DialogRequestArgs : EventArgs
    {
        public bool Handled { get; set; }

        public DialogIconType IconType { get; set; }

        public string? Title { get; set; }

        public string? Text { get; set; }

        public DialogButtons Buttons { get; set; }

        public DialogResult Result { get; set; }
    }
}
