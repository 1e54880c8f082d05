/*
 * Lets handlers rewrite content before it is written while the original is kept.
 */
using BelviLix.AutoDesign.Common.Enums;
using System;

namespace BelviLix.AutoDesign.Common.Models.Events
{
    public class BeforeWriteArgs : EventArgs
    {
        public BeforeWriteArgs(string content)
        {
            OriginalContent = content;

            Content = content;
        }

        public string OriginalContent { get; }

        public string Content { get; set; }

        /// <summary>
        /// An ordinal comparison, so a change in letter case alone counts as modified.
        /// </summary>
        public bool IsModified => OriginalContent != Content;
    }
}
