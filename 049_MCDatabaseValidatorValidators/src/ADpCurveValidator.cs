/*
 * Checks a list of air-device pressure-drop curve rows and returns the results as ValidationItem
 * objects. ValidateADpCurves is the entry point. It first runs three list-wide checks: curve
 * ordering, duplicate Adjustment values, and rows with zero Dp but positive Qv. It then walks each
 * row for the static-versus-dynamic pressure check and the zero and negative Qv and Dp checks. The
 * flow-based static pressure check needs AirDeviceDimData to work out a cross-section area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;
using MCDatabaseValidator.Models;
using static MCDatabaseValidator.ValidatorEnums;

namespace MCDatabaseValidator.Validators
{
    public static class ADpCurveValidator
    {

        /// <summary>
        /// Aggregates the validation checks for ADpCurves and returns them as a list.
        /// </summary>
        /// <param name="adpCurves">List of ADpCurves model.</param>
        /// <param name="airDeviceDimData">AirDeviceDimData model.</param>
        /// <returns>List of validations completed in validation object.</returns>
        public static List<ValidationItem> ValidateADpCurves(List<ADpCurves> adpCurves, AirDeviceDimData airDeviceDimData, bool isOutdoorOrExtractATD, float exponent, bool isPressureCurvesAscending, bool isFlow, bool isStaticPressureDrop)
        {
            var validations = new List<ValidationItem>
            {
                ValidateAscDescAdjustmentAndFlow(adpCurves, exponent, isPressureCurvesAscending),
                ValidateForEqualAdjustment(adpCurves),
                ValidateForMinimumValuePairs(adpCurves)
            };

            // Each dictionary is keyed by its own counter, which rises only when that check fails.
            // Keys therefore run 0, 1, 2 over the failures, not over row positions. For example,
            // if only rows 1 and 4 have Qv of zero, qvzeroErrorMessages holds keys 0 and 1.
            var staticPressureErrors = new Dictionary<int, ErrorMessage>();
            var qvzeroErrorMessages = new Dictionary<int, ErrorMessage>();
            var dpzeroErrorMessages = new Dictionary<int, ErrorMessage>();
            var qvnegativeErrorMessages = new Dictionary<int, ErrorMessage>();
            var dpnegativeErrorMessages = new Dictionary<int, ErrorMessage>();
            var staticindex = 0;
            var qvzeroindex = 0;
            var dpzeroindex = 0;
            var qvnegativeindex = 0;
            var dpnegativeindex = 0;
            adpCurves.ForEach(x =>
            {
                ErrorMessage errMsg;
                // The static-versus-dynamic check runs only when both flags are set. isFlow then
                // chooses the check that derives a velocity from the device dimensions over the
                // one that uses Qv directly as a velocity.
                if (isStaticPressureDrop && isOutdoorOrExtractATD)
                {
                    errMsg = isFlow ? ValidateStaticPressureFlow(x, airDeviceDimData).SimpleErrorMessage : ValidateStaticPressureVelocity(x).SimpleErrorMessage;
                    if (errMsg != ErrorMessage.NoErrors)
                    {
                        staticPressureErrors.Add(staticindex, errMsg);
                        staticindex += 1;
                    }
                }
                errMsg = GeneralValidations.ValidateForZero(x.Qv, "").SimpleErrorMessage;
                if (errMsg != ErrorMessage.NoErrors)
                {
                    qvzeroErrorMessages.Add(qvzeroindex, errMsg);
                    qvzeroindex += 1;
                }
                errMsg = GeneralValidations.ValidateForZero(x.Dp, "").SimpleErrorMessage;
                if (errMsg != ErrorMessage.NoErrors)
                {
                    dpzeroErrorMessages.Add(dpzeroindex, errMsg);
                    dpzeroindex += 1;
                }
                errMsg = GeneralValidations.ValidateForNegativeValue(x.Qv, "").SimpleErrorMessage;
                if (errMsg != ErrorMessage.NoErrors)
                {
                    qvnegativeErrorMessages.Add(qvnegativeindex, errMsg);
                    qvnegativeindex += 1;
                }
                errMsg = GeneralValidations.ValidateForNegativeValue(x.Dp, "").SimpleErrorMessage;
                if (errMsg != ErrorMessage.NoErrors)
                {
                    dpnegativeErrorMessages.Add(dpnegativeindex, errMsg);
                    dpnegativeindex += 1;
                }
            });
            // All five items are added even when their dictionaries are empty, so the returned
            // list always holds eight items.
            validations.Add(new ValidationItem(ValidationTarget.StaticPressure, "aDpCurves") {RowErrorMessageDictionary = staticPressureErrors});
            validations.Add(new ValidationItem(ValidationTarget.Qv, "aDpCurves") { RowErrorMessageDictionary = qvzeroErrorMessages });
            validations.Add(new ValidationItem(ValidationTarget.Qv, "aDpCurves") { RowErrorMessageDictionary = qvnegativeErrorMessages });
            validations.Add(new ValidationItem(ValidationTarget.Dp, "aDpCurves") { RowErrorMessageDictionary = dpzeroErrorMessages });
            validations.Add(new ValidationItem(ValidationTarget.Dp, "aDpCurves") { RowErrorMessageDictionary = dpnegativeErrorMessages });

            return validations;
        }

        /// <summary>
        /// Validates if the adjustment values are in ascending or descending order.
        /// </summary>
        public static ValidationItem ValidateAscDescAdjustmentAndFlow(List<ADpCurves> orderedADpCurves, float exponent, bool isPressureCurvesAscending)
        {
            // Each row is turned into a coefficient k = Dp / 100000 / (Qv * 3.6)^exponent. The
            // previous row's k is then evaluated at the current row's flow and compared with the
            // current row's value, since newvaluecalc reduces to Dp / 100000. Rows are taken in
            // list order, and the first violation ends the loop.
            var errorMessage = ErrorMessage.NoErrors;
            var index = 0;
            var lastvalue = 0.0;
            foreach (var curve in orderedADpCurves)
            {
                if (index == 0)
                {
                    lastvalue = curve.Dp / 100000f / Math.Pow(curve.Qv * 3.6f, exponent);
                    index += 1;
                }
                else
                {
                    var newvalue = curve.Dp / 100000f / Math.Pow(curve.Qv * 3.6f, exponent);
                    var lastvaluecalc = lastvalue * Math.Pow(curve.Qv * 3.6f, exponent);
                    var newvaluecalc = newvalue * Math.Pow(curve.Qv * 3.6f, exponent);
                    // When descending order is expected, the error is set if the previous curve
                    // gives more than this row at this flow. For example, with exponent 2,
                    // previous Dp 200 at Qv 10 and current Dp 100 at Qv 20, the previous curve
                    // gives 0.002 × 4 = 0.008 against 0.001. Equal values pass in both modes.
                    if (lastvaluecalc > newvaluecalc && !isPressureCurvesAscending)
                    {
                        errorMessage = ErrorMessage.AdjustmentValuesMustBeInAscendingOrDescendingOrder;
                        break;
                    }
                    // This is the mirror case for ascending order: the current row must not lie
                    // above the previous curve at this flow.
                    if (lastvaluecalc < newvaluecalc && isPressureCurvesAscending)
                    {
                        errorMessage = ErrorMessage.AdjustmentValuesMustBeInAscendingOrDescendingOrder;
                        break;
                    }
                    lastvalue = newvalue;
                    index += 1;
                }
            }

            return new ValidationItem(ValidationTarget.AscDescAdjustmentFlow, "aDpCurves") { SimpleErrorMessage = errorMessage };
        }

        /// <summary>
        /// Validates that the static pressure is not less than the dynamic pressure of the curve point.
        /// </summary>
        public static ValidationItem ValidateStaticPressureVelocity(ADpCurves adpCurves)
        {
            // dynamic pressure formula: ρ*v^2/2
            var errorMessage = ErrorMessage.NoErrors;
            double dp = adpCurves.Dp;
            double qv = adpCurves.Qv;
            // Qv is used directly as a velocity here. For example, Qv 10 gives 0.6 × 100 = 60, so
            // a Dp of 50 raises the error while a Dp of exactly 60 does not.
            var dynamicPressure = 0.6f * Math.Pow(qv, 2);

            if (dp < dynamicPressure)
            {
                errorMessage = ErrorMessage.StaticPressureMustBeLargerThanDynamic;
            }

            return new ValidationItem(ValidationTarget.StaticPressure, "aDpCurves") { SimpleErrorMessage = errorMessage };
        }

        /// <summary>
        /// Validates that the static pressure is not less than the dynamic pressure derived from the flow and the device dimensions.
        /// </summary>
        public static ValidationItem ValidateStaticPressureFlow(ADpCurves adpCurves, AirDeviceDimData airDeviceDimData)
        {
            // dynamic pressure formula: ρ*v^2/2
            var errorMessage = ErrorMessage.NoErrors;
            // Area stays 0 without dimension data or a positive d1; no velocity can then be worked
            // out, so the Dp check is skipped and no error is raised.
            var d2 = 0.0; var d1 = 0.0; var area = 0.0;

            if (airDeviceDimData != null)
            {
                d1 = airDeviceDimData.d1;
                d2 = airDeviceDimData.d2;
            }

            // With only d1 set, the section is a circle of diameter d1 / 1000. With both set, it
            // is a rectangle of d1 / 1000 by d2 / 1000. A negative d2 leaves area at 0.
            if (d1 > 0 && d2 == 0)
            {
                area = Math.PI * Math.Pow((d1 / 2.0 / 1000.0), 2);
            }

            if (d1 > 0 && d2 > 0)
            {
                area = d1 / 1000.0 * (d2 / 1000.0);
            }

            // Example: d1 200 and d2 0 give area π × 0.1² ≈ 0.0314. Qv 100 then gives velocity 0.1
            // / 0.0314 ≈ 3.18 and dynamic pressure ≈ 6.1, so a Dp of 5 fails. With area 0 this
            // division gives infinity or NaN, which the area test below keeps out of the result.
            var velocity = (adpCurves.Qv / 1000.0) / area;
            var dynamicPressure = 0.6f * Math.Pow(velocity, 2);

            if (area > 0 && adpCurves.Dp < dynamicPressure)
            {
                errorMessage = ErrorMessage.StaticPressureMustBeLargerThanDynamic;
            }

            return new ValidationItem(ValidationTarget.StaticPressure, "aDpCurves") { SimpleErrorMessage = errorMessage };
        }

        /// <summary>
        /// Validates that if multiple ADpCurves rows have same Adjustment values.
        /// </summary>
        /// <param name="orderedADpCurves">List of ADpCurves model.</param>
        /// <returns>Validation item with Dictionary of which row has an error and what the error is.</returns>
        private static ValidationItem ValidateForEqualAdjustment(List<ADpCurves> orderedADpCurves)
        {
            var errorDictionary = new Dictionary<int, ErrorMessage>();
            var index = 0;
            // Every row except the one equal (by !=) to Last() is paired with every other row, and
            // a pair counts only when the Adjustment values are exactly equal. index is never
            // advanced, so any number of duplicates yields at most one entry, keyed 0. The
            // ContainsKey filter stops a second Add on that key.
            foreach (var curveTuple in from curve in orderedADpCurves
                                       where curve != orderedADpCurves.Last()
                                       from nextCurve in orderedADpCurves
                                       where curve != nextCurve && Math.Abs(curve.Adjustment - nextCurve.Adjustment) == 0
                                       where !errorDictionary.ContainsKey(index)
                                       select new { curve, nextCurve })
            {
                errorDictionary.Add(index, ErrorMessage.TwoEqualAdjustmentValuesAreNotAllowed);
            }

            return new ValidationItem(ValidationTarget.EqaulAdjustment, "aDpCurves") { RowErrorMessageDictionary = errorDictionary };
        }

        /// <summary>
        /// If there are 2 pairs of (Qv , dp ) where Dp = 0 and Qv > 0 then this must show an error.
        /// It doesn’t care which adjustment they are at.
        /// </summary>
        private static ValidationItem ValidateForMinimumValuePairs(List<ADpCurves> adpcurves)
        {
            var errorDictionary = new Dictionary<int, ErrorMessage>();
            // Matching rows are counted across the whole list regardless of Adjustment. Two or
            // more matches add one error under key 0, reported under the same target as the
            // equal-adjustment check.
            var zeroDpRows = adpcurves.FindAll(x => x.Dp == 0 && x.Qv > 0);

            if (zeroDpRows.Count >= 2)
            {
                errorDictionary.Add(0, ErrorMessage.CurveMustHaveNonEqualFlowRatesAtZeroPressure);
            }
            return new ValidationItem(ValidationTarget.EqaulAdjustment, "aDpCurves") { RowErrorMessageDictionary = errorDictionary };
        }
    }
}
