/*
 * Converts the app's dialog enums (result, buttons, icon) to and from their WinForms MessageBox
 * counterparts. Each direction is a switch that throws ArgumentOutOfRangeException for any value
 * it does not list, so nothing is silently coerced. The internal RoundTripToFormsAndBack overloads
 * compose the to-Forms and back conversions, which gives a way to check that the two directions
 * agree.
 */
using System;
using System.Windows.Forms;
using DialogResult = BelviLix.AutoDesign.Common.Enums.DialogResult;
using FormsDialogResult = System.Windows.Forms.DialogResult;
using DialogButtons = BelviLix.AutoDesign.Common.Enums.DialogButtons;
using FormsDialogButtons = System.Windows.Forms.MessageBoxButtons;
using DialogIcon = BelviLix.AutoDesign.Common.Enums.DialogIconType;
using FormsDialogIcon = System.Windows.Forms.MessageBoxIcon;

namespace BelviLix.AutoDesign.Common.Extensions
{
    public static class EnumFormsExtensions
    {
        /// <summary>
        /// Eight Forms results are mapped one-to-one by name. Any other Forms value throws instead
        /// of falling back to None.
        /// </summary>
        public static DialogResult ToMADDialogResult(this FormsDialogResult result)
        {
            // NOTE: some values are deliberately simplified (restricted/ignored)
            switch (result)
            {
                case FormsDialogResult.None:
                    return DialogResult.None;

                case FormsDialogResult.OK:
                    return DialogResult.OK;

                case FormsDialogResult.Cancel:
                    return DialogResult.Cancel;

                case FormsDialogResult.Abort:
                    return DialogResult.Abort;

                case FormsDialogResult.Retry:
                    return DialogResult.Retry;

                case FormsDialogResult.Ignore:
                    return DialogResult.Ignore;

                case FormsDialogResult.Yes:
                    return DialogResult.Yes;

                case FormsDialogResult.No:
                    return DialogResult.No;

                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }

        /// <summary>
        /// The exact mirror of ToMADDialogResult, so the same eight names convert in both
        /// directions.
        /// </summary>
        public static FormsDialogResult ToFormsDialogResult(this DialogResult result)
        {
            switch (result)
            {
                case DialogResult.None:
                    return FormsDialogResult.None;

                case DialogResult.OK:
                    return FormsDialogResult.OK;

                case DialogResult.Cancel:
                    return FormsDialogResult.Cancel;

                case DialogResult.Abort:
                    return FormsDialogResult.Abort;

                case DialogResult.Retry:
                    return FormsDialogResult.Retry;

                case DialogResult.Ignore:
                    return FormsDialogResult.Ignore;

                case DialogResult.Yes:
                    return FormsDialogResult.Yes;

                case DialogResult.No:
                    return FormsDialogResult.No;

                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }

        /// <summary>
        /// Returns the input unchanged for each of the eight names handled by both switches. It
        /// throws for any other value, which is raised by ToFormsDialogResult before the reverse
        /// conversion is reached.
        /// </summary>
        internal static DialogResult RoundTripToFormsAndBack(this DialogResult result)
        {
            return result.ToFormsDialogResult().ToMADDialogResult();
        }

        /// <summary>
        /// Covers the six standard MessageBoxButtons sets by name. Any other value throws.
        /// </summary>
        public static DialogButtons ToDialogButtons(this FormsDialogButtons buttons)
        {
            // NOTE: some values are deliberately simplified (restricted/ignored)
            switch (buttons)
            {
                case FormsDialogButtons.OK:
                    return DialogButtons.OK;

                case FormsDialogButtons.OKCancel:
                    return DialogButtons.OKCancel;

                case FormsDialogButtons.AbortRetryIgnore:
                    return DialogButtons.AbortRetryIgnore;

                case FormsDialogButtons.YesNoCancel:
                    return DialogButtons.YesNoCancel;

                case FormsDialogButtons.YesNo:
                    return DialogButtons.YesNo;

                case FormsDialogButtons.RetryCancel:
                    return DialogButtons.RetryCancel;

                default:
                    throw new ArgumentOutOfRangeException(nameof(buttons), buttons, null);
            }
        }

        /// <summary>
        /// The mirror of ToDialogButtons, so every button set accepted here survives
        /// RoundTripToFormsAndBack unchanged.
        /// </summary>
        public static FormsDialogButtons ToMessageBoxButtons(this DialogButtons buttons)
        {
            switch (buttons)
            {
                case DialogButtons.OK:
                    return FormsDialogButtons.OK;

                case DialogButtons.OKCancel:
                    return FormsDialogButtons.OKCancel;

                case DialogButtons.AbortRetryIgnore:
                    return FormsDialogButtons.AbortRetryIgnore;

                case DialogButtons.YesNoCancel:
                    return FormsDialogButtons.YesNoCancel;

                case DialogButtons.YesNo:
                    return FormsDialogButtons.YesNo;

                case DialogButtons.RetryCancel:
                    return FormsDialogButtons.RetryCancel;

                default:
                    throw new ArgumentOutOfRangeException(nameof(buttons), buttons, null);
            }
        }

        internal static DialogButtons RoundTripToFormsAndBack(this DialogButtons buttons)
        {
            return buttons.ToMessageBoxButtons().ToDialogButtons();
        }

        /// <summary>
        /// In WinForms, Hand and Stop share Error's value, Exclamation shares Warning's, and
        /// Asterisk shares Information's. Those aliases therefore land on the same cases here. For
        /// example, MessageBoxIcon.Stop becomes DialogIconType.Error.
        /// </summary>
        public static DialogIcon ToDialogIconType(this FormsDialogIcon icon)
        {
            switch (icon)
            {
                case FormsDialogIcon.None:
                    return DialogIcon.None;

                case FormsDialogIcon.Error:
                    return DialogIcon.Error;

                case FormsDialogIcon.Warning:
                    return DialogIcon.Warning;

                case FormsDialogIcon.Information:
                    return DialogIcon.Information;

                case FormsDialogIcon.Question:
                    return DialogIcon.Question;

                default:
                    throw new ArgumentOutOfRangeException(nameof(icon), icon, null);
            }
        }

        /// <summary>
        /// Every DialogIconType value maps to the Forms icon of the same name. Any other value
        /// throws.
        /// </summary>
        public static FormsDialogIcon ToMessageBoxIcon(this DialogIcon icon)
        {
            switch (icon)
            {
                case DialogIcon.None:
                    return FormsDialogIcon.None;

                case DialogIcon.Error:
                    return FormsDialogIcon.Error;

                case DialogIcon.Warning:
                    return FormsDialogIcon.Warning;

                case DialogIcon.Information:
                    return FormsDialogIcon.Information;

                case DialogIcon.Question:
                    return FormsDialogIcon.Question;

                default:
                    throw new ArgumentOutOfRangeException(nameof(icon), icon, null);
            }
        }

        /// <summary>
        /// For the five named icons this gives back the input. Any other value throws in
        /// ToMessageBoxIcon.
        /// </summary>
        internal static DialogIcon RoundTripToFormsAndBack(this DialogIcon icon)
        {
            return icon.ToMessageBoxIcon().ToDialogIconType();
        }
    }
}
