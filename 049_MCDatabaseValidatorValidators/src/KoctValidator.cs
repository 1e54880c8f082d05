using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;
using MCDatabaseValidator.Models;
using static MCDatabaseValidator.ValidatorEnums;

namespace MCDatabaseValidator.Validators
{
    /// <summary>
    /// Checks Koct rows for repeated A values.
    /// </summary>
    public static class KoctValidator
    {
        /// <summary>
        /// Validates Koct; returns an empty error collection.
        /// </summary>
        public static Dictionary<ValidationTarget, List<ErrorMessage>> ValidateKoct(DpCurve dpcurve)
        {
            return new Dictionary<ValidationTarget, List<ErrorMessage>>();
        }

        /// <summary>
        /// Ensures that there are no equal A values in the Koct list.
        /// </summary>
        /// <param name="koctGenerals">List of KoctGeneral model.</param>
        /// <returns>Dictionary of which row has an error and what the error is.</returns>
        public static Dictionary<int, ErrorMessage> ValidateForEqualFanSpeed(List<KoctGeneral> koctGenerals)
        {
            var errorDictionary = new Dictionary<int, ErrorMessage>();
            var index = 0;
            foreach (var koctRow in koctGenerals)
            {
                // Rows where both A and Lw63 are -999 are placeholders; they are skipped and do
                // not advance index, so keys count the other rows.
                if (koctRow.AAsFloat != -999 || koctRow.Lw63AsLong != -999)
                {
                    var aValue = koctRow.A;
                    // Every row sharing its A with another row is flagged, both of a pair
                    // included; ContainsKey keeps one entry per row.
                    foreach (var otherRow in koctGenerals.Where(otherRow => !otherRow.Equals(koctRow) && otherRow.A.Equals(aValue) && !errorDictionary.ContainsKey(index)))
                    {
                        errorDictionary.Add(index, ErrorMessage.TwoEqualAdjustmentValuesAreNotAllowed);
                    }
                    index += 1;
                }
            }
            return errorDictionary;
        }
    }
}
