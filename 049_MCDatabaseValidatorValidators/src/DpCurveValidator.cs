/*
 * Checks the single Qv and Dp values of three kinds of curve objects. Each non-null curve gives
 * two ValidationItems tagged "DpCurve", one for Qv and then one for Dp.
 */
using RenroTo.General;
using RenroTo.Models.OverridedMagiQpd;
using MCDatabaseValidator.Models;
using System.Collections.Generic;

namespace MCDatabaseValidator.Validators
{
    using static ValidatorEnums;

    public static class DpCurveValidator
    {
        /// <summary>
        /// A null curve gives an empty list. ValidateHnDpCurve and ValidateCnDpCurve follow the
        /// same pattern for their own curve types.
        /// </summary>
        public static List<ValidationItem> ValidateQvDp(DpCurve dpcurve)
        {
            List<ValidationItem> validationMessages = new List<ValidationItem>();
            if (dpcurve != null)
            {
                validationMessages.Add(ValidateQvDp(dpcurve.Qv, ValidationTarget.Qv));
                validationMessages.Add(ValidateQvDp(dpcurve.Dp, ValidationTarget.Dp));
            }
            return validationMessages;
        }
        public static List<ValidationItem> ValidateHnDpCurve(HnDpCurve hndpCurve)
        {
            List<ValidationItem> validationMessages = new List<ValidationItem>();
            if (hndpCurve != null)
            {
                validationMessages.Add(ValidateQvDp(hndpCurve.Qv, ValidationTarget.Qv));
                validationMessages.Add(ValidateQvDp(hndpCurve.Dp, ValidationTarget.Dp));
            }
            return validationMessages;
        }
        public static List<ValidationItem> ValidateCnDpCurve(CnDpCurve cndpCurve)
        {
            List<ValidationItem> validationMessages = new List<ValidationItem>();
            if (cndpCurve != null)
            {
                validationMessages.Add(ValidateQvDp(cndpCurve.Qv, ValidationTarget.Qv));
                validationMessages.Add(ValidateQvDp(cndpCurve.Dp, ValidationTarget.Dp));
            }
            return validationMessages;
        }

        /// <summary>
        /// The else-if means an item holds at most one error. For example, 0 gives ValueIsZero, -3
        /// gives ValueIsNegative only, and any positive value gives an empty list.
        /// </summary>
        public static ValidationItem ValidateQvDp(float qvdp, ValidationTarget validationTarget)
        {
            List<ErrorMessage> errorMessages = new List<ErrorMessage>();
            if (qvdp == 0)
            {
                errorMessages.Add(ErrorMessage.ValueIsZero);
            }
            else if (qvdp < 0)
                errorMessages.Add(ErrorMessage.ValueIsNegative);

            return new ValidationItem(validationTarget, "DpCurve")
            {
                SimpleErrorMessageList = errorMessages
            };
        }
    }
}
