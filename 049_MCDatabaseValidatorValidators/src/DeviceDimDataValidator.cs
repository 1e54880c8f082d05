/*
 * Checks the flow and pressure limits of three kinds of device dimension data. Each input is
 * turned into four ValidationItems, one each for FlowMax, FlowMin, PressureMax and PressureMin.
 * Each item carries a list of ErrorMessage values, and that list is empty when the item passes.
 * Every per-value check also compares the value against its partner limit, so a bad min/max pair
 * is reported on both items of the pair. The air overload can switch off the zero checks, and when
 * they stay on it adds two more zero items from GeneralValidations.
 */
using RenroTo.General;
using RenroTo.Models.OverridedMagiQpd;
using MCDatabaseValidator.Models;
using System.Collections.Generic;

namespace MCDatabaseValidator.Validators
{
    using static ValidatorEnums;

    public static class DeviceDimDataValidator
    {
        /// <summary>
        /// A null input gives an empty list. Otherwise the result always holds four items in the
        /// order FlowMax, FlowMin, PressureMax, PressureMin, even when none of them has errors.
        /// Zero checking uses the default of on.
        /// </summary>
        public static List<ValidationItem> ValidateDeviceDimData(HnDeviceDimData hndeviceDimData)
        {
            List<ValidationItem> validationMessages = new List<ValidationItem>();
            if (hndeviceDimData != null)
            {
                validationMessages.Add(ValidateFlowMax(hndeviceDimData.QvMax, hndeviceDimData.QvMin));
                validationMessages.Add(ValidateFlowMin(hndeviceDimData.QvMin, hndeviceDimData.QvMax));
                validationMessages.Add(ValidatePressureMax(hndeviceDimData.DpMax, hndeviceDimData.DpMin));
                validationMessages.Add(ValidatePressureMin(hndeviceDimData.DpMin, hndeviceDimData.DpMax));
            }
            return validationMessages;
        }

        /// <summary>
        /// Builds the same four items, in the same order and with the same null handling, as the
        /// HnDeviceDimData overload.
        /// </summary>
        public static List<ValidationItem> ValidateDeviceDimData(CnDeviceDimData cndeviceDimData)
        {
            List<ValidationItem> validationMessages = new List<ValidationItem>();
            if (cndeviceDimData != null)
            {
                validationMessages.Add(ValidateFlowMax(cndeviceDimData.QvMax, cndeviceDimData.QvMin));
                validationMessages.Add(ValidateFlowMin(cndeviceDimData.QvMin, cndeviceDimData.QvMax));
                validationMessages.Add(ValidatePressureMax(cndeviceDimData.DpMax, cndeviceDimData.DpMin));
                validationMessages.Add(ValidatePressureMin(cndeviceDimData.DpMin, cndeviceDimData.DpMax));
            }
            return validationMessages;
        }

        /// <summary>
        /// validateZero is passed on to all four checks. When it is true, two more items for qvmin
        /// and then qvmax follow, which makes six items. When it is false, values of zero pass, but
        /// negative values and bad pairs are still reported.
        /// </summary>
        public static List<ValidationItem> ValidateDeviceDimData(AirDeviceDimData airDeviceDimData, bool validateZero)
        {
            
            List<ValidationItem> validationMessages = new List<ValidationItem>();
            if (airDeviceDimData != null)
            {
                validationMessages.Add(ValidateFlowMax(airDeviceDimData.qvmax, airDeviceDimData.qvmin, validateZero));
                validationMessages.Add(ValidateFlowMin(airDeviceDimData.qvmin, airDeviceDimData.qvmax, validateZero));
                validationMessages.Add(ValidatePressureMax(airDeviceDimData.dpmax, airDeviceDimData.dpmin, validateZero));
                validationMessages.Add(ValidatePressureMin(airDeviceDimData.dpmin, airDeviceDimData.dpmax, validateZero));

                if(validateZero)
                {
                    validationMessages.Add(GeneralValidations.ValidateForZero(airDeviceDimData.qvmin, ""));
                    validationMessages.Add(GeneralValidations.ValidateForZero(airDeviceDimData.qvmax, ""));
                }
            }
            return validationMessages;
        }

        /// <summary>
        /// The four checks are independent, so errors add up. For example, qvmin 0 with qvmax 0
        /// gives MinMaxEqual and ValueIsZero, and qvmin -5 with qvmax -10 gives MinLargerThanMax
        /// and ValueIsNegative. The comparisons are exact float comparisons, and a NaN input fails
        /// none of them.
        /// </summary>
        public static ValidationItem ValidateFlowMin(float qvmin, float qvmax, bool validateZero = true)
        {
            List<ErrorMessage> errorMessages = new List<ErrorMessage>();
            if (qvmin == qvmax)
            {
                errorMessages.Add(ErrorMessage.MinMaxEqual);
            }
            if (qvmin > qvmax)
            {
                errorMessages.Add(ErrorMessage.MinLargerThanMax);
            }
            if (qvmin == 0 && validateZero)
            {
                errorMessages.Add(ErrorMessage.ValueIsZero);
            }
            if (qvmin < 0)
            {
                errorMessages.Add(ErrorMessage.ValueIsNegative);
            }

            return new ValidationItem(ValidationTarget.FlowMin, "DeviceDimData")
            {
                SimpleErrorMessageList = errorMessages
            };
        }

        /// <summary>
        /// The own value comes first here. The pair checks are the same as in ValidateFlowMin, so
        /// qvmin 10 with qvmax 5 puts MinLargerThanMax on both flow items. Only the zero and
        /// negative checks look at qvmax alone.
        /// </summary>
        public static ValidationItem ValidateFlowMax(float qvmax, float qvmin, bool validateZero = true)
        {
            List<ErrorMessage> errorMessages = new List<ErrorMessage>();
            if (qvmin == qvmax)
            {
                errorMessages.Add(ErrorMessage.MinMaxEqual);
            }
            if (qvmin > qvmax)
            {
                errorMessages.Add(ErrorMessage.MinLargerThanMax);
            }
            if (qvmax == 0 && validateZero)
            {
                errorMessages.Add(ErrorMessage.ValueIsZero);
            }
            if (qvmax < 0)
            {
                errorMessages.Add(ErrorMessage.ValueIsNegative);
            }

            return new ValidationItem(ValidationTarget.FlowMax, "DeviceDimData")
            {
                SimpleErrorMessageList = errorMessages
            };
        }

        /// <summary>
        /// This is the pressure version of ValidateFlowMin. With dpmin 100 and dpmax 50, both
        /// pressure items get MinLargerThanMax, and this one gets no other error.
        /// </summary>
        public static ValidationItem ValidatePressureMin(float dpmin, float dpmax, bool validateZero = true)
        {
            List<ErrorMessage> errorMessages = new List<ErrorMessage>();
            if (dpmin == dpmax)
            {
                errorMessages.Add(ErrorMessage.MinMaxEqual);
            }
            if (dpmin > dpmax)
            {
                errorMessages.Add(ErrorMessage.MinLargerThanMax);
            }
            if (dpmin == 0 && validateZero)
            {
                errorMessages.Add(ErrorMessage.ValueIsZero);
            }
            if (dpmin < 0)
            {
                errorMessages.Add(ErrorMessage.ValueIsNegative);
            }

            return new ValidationItem(ValidationTarget.PressureMin, "DeviceDimData")
            {
                SimpleErrorMessageList = errorMessages
            };
        }

        /// <summary>
        /// This is the pressure version of ValidateFlowMax, with the same order of arguments and
        /// the same ordering of errors.
        /// </summary>
        public static ValidationItem ValidatePressureMax(float dpmax, float dpmin, bool validateZero = true)
        {
            List<ErrorMessage> errorMessages = new List<ErrorMessage>();
            if (dpmin == dpmax)
            {
                errorMessages.Add(ErrorMessage.MinMaxEqual);
            }
            if (dpmin > dpmax)
            {
                errorMessages.Add(ErrorMessage.MinLargerThanMax);
            }
            if (dpmax == 0 && validateZero)
            {
                errorMessages.Add(ErrorMessage.ValueIsZero);
            }
            if (dpmax < 0)
            {
                errorMessages.Add(ErrorMessage.ValueIsNegative);
            }

            return new ValidationItem(ValidationTarget.PressureMax, "DeviceDimData")
            {
                SimpleErrorMessageList = errorMessages
            };
        }

        /// <summary>
        /// Returns a single ErrorMessage rather than a ValidationItem. Because -0f == 0 is true, a
        /// negative zero is also reported as ValueIsZero.
        /// </summary>
        public static ErrorMessage ValidateZeroFlow(float flow)
        {
            if (flow != 0)
                return ErrorMessage.NoErrors;
            return ErrorMessage.ValueIsZero;
        }
    }
}
