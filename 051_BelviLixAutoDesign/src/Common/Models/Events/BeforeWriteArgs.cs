/*
 * Event data that lets handlers replace text before it is written, while keeping the original for
 * comparison.
 */
using System;

namespace BelviLix.AutoDesign.Common.Models.Events
{
    internal class BeforeWriteArgs : EventArgs
    {
        #region Constructors

        public BeforeWriteArgs(string content)
        {
            this.OriginalContent = content;
            // Both start equal, so IsModified is false until a handler assigns new content.
            this.Content = content;
        }

        #endregion


        #region Properties

        public string OriginalContent { get; }

        public string Content { get; set; }

        /// <summary>
        /// Ordinal string equality: setting Content back to the original text makes this false
        /// again.
        /// </summary>
        public bool IsModified => OriginalContent != Content;

        #endregion
    }
}
