/*
 * Runs the negative-value check from GeneralValidations on the four electrical values of a
 * connection record: cosPhi, current, power and voltage.
 */
using RenroTo.Models.OverridedMagiQpd;
using MCDatabaseValidator.Models;
using System.Collections.Generic;

namespace MCDatabaseValidator.Validators
{
    public static class PowerSupplyValidator
    {
        /// <summary>
        /// A null record gives an empty list. Otherwise the result holds exactly four items, in the
        /// order CosPhi, Current, Power, Voltage.
        /// </summary>
        public static List<ValidationItem> ValidatePowerSupply(QpdElectConnDimData qpdElectConnDimData)
        {
            List<ValidationItem> validationMessages = new List<ValidationItem>();
            if (qpdElectConnDimData != null)
            {
                validationMessages.Add(GeneralValidations.ValidateForNegativeValue(qpdElectConnDimData.cosPhi, "CosPhi"));
                validationMessages.Add(GeneralValidations.ValidateForNegativeValue(qpdElectConnDimData.current, "Current"));
                validationMessages.Add(GeneralValidations.ValidateForNegativeValue(qpdElectConnDimData.power, "Power"));
                validationMessages.Add(GeneralValidations.ValidateForNegativeValue(qpdElectConnDimData.voltage, "Voltage"));
            }
            return validationMessages;
        }
    }
}
