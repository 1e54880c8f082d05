/*
 * Validates tables of measured points, where each row has Qv and Dp and fan rows also have a
 * FanSpeed. Row problems are stored in RowErrorMessageDictionary, keyed by the row's position in
 * the list. The non-fan path collects zero and negative results in two shared items, and can also
 * check each row's static pressure against a dynamic pressure of 0.6·v². That velocity comes
 * either straight from Qv or from Qv over a duct area taken from the air dimension data. The fan
 * path adds checks for at least three complete pairs per speed, at least two speeds, and no
 * repeated Qv within one speed. The value -999 marks an empty field, and rows with every field at
 * -999 are skipped by the fan checks.
 */
using RenroTo.General;
using RenroTo.Models.OverridedMagiQpd;
using MCDatabaseValidator.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MCDatabaseValidator.Validators
{
    using static ValidatorEnums;

    public static class QvDpPointsValidator
    {
        /// <summary>
        /// airDeviceDimData is read only by the flow-based static pressure check, and there it may
        /// be null.
        /// </summary>
        public static List<ValidationItem> ValidateQvDpPoints(List<QvDpPoints> qvdpPointsGenerals, AirDeviceDimData airDeviceDimData, bool isOutdoorOrExtractATD,
            bool isUsingFlow, bool isStaticPressureDrop)
        {
            List<ValidationItem> validationMessages = new List<ValidationItem>();
            // These two items are created once, before the loop, and every row writes into them.
            ValidationItem qvzeroItem = new ValidationItem(ValidationTarget.Zero, "QvDpPoints")
            {
                RowErrorMessageDictionary = new Dictionary<int, ErrorMessage>()
            };
            ValidationItem qvnegativeItem = new ValidationItem(ValidationTarget.Negative, "QvDpPoints")
            {
                RowErrorMessageDictionary = new Dictionary<int, ErrorMessage>()
            };

            // The key is the row index, as in the fan method, so it points back to the row that
            // failed.
            int index = 0;
            // Qv and Dp share the same zero and negative items, so a row with both values at zero
            // keeps one entry in the zero item, with the Qv result winning.
            qvdpPointsGenerals.ForEach(x =>
            {
                // There is no ContainsKey guard here because this row's index cannot be in the
                // dictionary yet when Qv is checked first.
                ValidationItem qvvalidation = GeneralValidations.ValidateForZero(x.Qv, "QvDpPoints");
                if (qvvalidation.SimpleErrorMessage != ErrorMessage.NoErrors)
                {
                    qvzeroItem.RowErrorMessageDictionary.Add(index, qvvalidation.SimpleErrorMessage);
                }
                qvvalidation = GeneralValidations.ValidateForNegativeValue(x.Qv, "QvDpPoints");
                if (qvvalidation.SimpleErrorMessage != ErrorMessage.NoErrors)
                {
                    qvnegativeItem.RowErrorMessageDictionary.Add(index, qvvalidation.SimpleErrorMessage);
                }

                ValidationItem dpvalidation = GeneralValidations.ValidateForZero(x.Dp, "QvDpPoints");
                if (dpvalidation.SimpleErrorMessage != ErrorMessage.NoErrors && !qvzeroItem.RowErrorMessageDictionary.ContainsKey(index))
                {
                    qvzeroItem.RowErrorMessageDictionary.Add(index, dpvalidation.SimpleErrorMessage);
                }
                dpvalidation = GeneralValidations.ValidateForNegativeValue(x.Dp, "QvDpPoints");
                if (dpvalidation.SimpleErrorMessage != ErrorMessage.NoErrors && !qvnegativeItem.RowErrorMessageDictionary.ContainsKey(index))
                {
                    qvnegativeItem.RowErrorMessageDictionary.Add(index, dpvalidation.SimpleErrorMessage);
                }
                index++;

                // Both shared items are added on the first row. As a result, an empty list gives
                // an empty result, but any non-empty list returns both items even when their
                // dictionaries stay empty. The fan method differs here.
                if (!validationMessages.Contains(qvzeroItem))
                    validationMessages.Add(qvzeroItem);
                if (!validationMessages.Contains(qvnegativeItem))
                    validationMessages.Add(qvnegativeItem);

                // Static pressure is checked only when both flags are set. isUsingFlow then picks
                // between the flow-plus-area formula and the plain velocity formula.
                if (isOutdoorOrExtractATD && isStaticPressureDrop)
                {
                    if (isUsingFlow)
                    {
                        qvvalidation = ValidateStaticPressureFlow(x, airDeviceDimData);
                        if (qvvalidation.SimpleErrorMessage != ErrorMessage.NoErrors)
                        {
                            // Each failing row adds its own StaticPressure item, and that item
                            // carries no row index.
                            validationMessages.Add(qvvalidation);
                        }
                    }
                    else
                    {
                        qvvalidation = ValidateStaticPressureVelocity(x);
                        if (qvvalidation.SimpleErrorMessage != ErrorMessage.NoErrors)
                        {
                            validationMessages.Add(qvvalidation);
                        }
                    }
                }
            });

            return validationMessages;
        }

        /// <summary>
        /// As in the non-fan method, keys here are row indexes, and each row gets at most one zero
        /// and one negative entry, with the Qv result winning over Dp.
        /// </summary>
        public static List<ValidationItem> ValidateQvDpPointsFan(List<QvDpPointsGeneral> qvdpPointsGenerals)
        {
            List<ValidationItem> validationMessages = new List<ValidationItem>();
            ValidationItem qvzeroItem = new ValidationItem(ValidationTarget.Zero, "QvDpPoints")
            {
                RowErrorMessageDictionary = new Dictionary<int, ErrorMessage>()
            };
            ValidationItem qvnegativeItem = new ValidationItem(ValidationTarget.Negative, "QvDpPoints")
            {
                RowErrorMessageDictionary = new Dictionary<int, ErrorMessage>()
            };

            int index = 0;

            qvdpPointsGenerals.ForEach(x =>
            {
                ValidationItem qvvalidation = GeneralValidations.ValidateForZero(x.Qv, "QvDpPoints");
                if (qvvalidation.SimpleErrorMessage != ErrorMessage.NoErrors && !qvzeroItem.RowErrorMessageDictionary.ContainsKey(index))
                {
                    qvzeroItem.RowErrorMessageDictionary.Add(index, qvvalidation.SimpleErrorMessage);
                }
                qvvalidation = GeneralValidations.ValidateForNegativeValue(x.Qv, "QvDpPoints");
                if (qvvalidation.SimpleErrorMessage != ErrorMessage.NoErrors && !qvnegativeItem.RowErrorMessageDictionary.ContainsKey(index))
                {
                    qvnegativeItem.RowErrorMessageDictionary.Add(index, qvvalidation.SimpleErrorMessage);
                }

                ValidationItem dpvalidation = GeneralValidations.ValidateForZero(x.Dp, "QvDpPoints");
                if (dpvalidation.SimpleErrorMessage != ErrorMessage.NoErrors && !qvzeroItem.RowErrorMessageDictionary.ContainsKey(index))
                {
                    qvzeroItem.RowErrorMessageDictionary.Add(index, dpvalidation.SimpleErrorMessage);
                }
                dpvalidation = GeneralValidations.ValidateForNegativeValue(x.Dp, "QvDpPoints");
                if (dpvalidation.SimpleErrorMessage != ErrorMessage.NoErrors && !qvnegativeItem.RowErrorMessageDictionary.ContainsKey(index))
                {
                    qvnegativeItem.RowErrorMessageDictionary.Add(index, dpvalidation.SimpleErrorMessage);
                }

                index++;
            });

            // Here the zero and negative items are added only when they have at least one row
            // entry.
            if (qvzeroItem.RowErrorMessageDictionary.Count > 0)
            {
                validationMessages.Add(qvzeroItem);
            }
            if (qvnegativeItem.RowErrorMessageDictionary.Count > 0)
            {
                validationMessages.Add(qvnegativeItem);
            }

            // After the zero and negative items come the minimum-pairs item, the two-speeds item
            // and the equal-flow items, in that order. The first two are added only when they have
            // entries.
            ValidationItem minimumvaluepairsvalidation = ValidateFanForMinimumValuePairs(qvdpPointsGenerals);
            if (minimumvaluepairsvalidation.RowErrorMessageDictionary != null && minimumvaluepairsvalidation.RowErrorMessageDictionary != null &&
                minimumvaluepairsvalidation.RowErrorMessageDictionary.Count > 0 && !validationMessages.Contains(minimumvaluepairsvalidation))
            {
                validationMessages.Add(minimumvaluepairsvalidation);
            }
            ValidationItem fanspeedsvalidation = ValidateForAtLeastTwoFanSpeeds(qvdpPointsGenerals);
            if (fanspeedsvalidation.RowErrorMessageDictionary != null && fanspeedsvalidation.RowErrorMessageDictionary != null &&
                fanspeedsvalidation.RowErrorMessageDictionary.Count > 0 && !validationMessages.Contains(fanspeedsvalidation))
            {
                validationMessages.Add(fanspeedsvalidation);
            }
            // The distinct speeds here include -999 from blank rows. One EqualFlow item is added
            // for each speed, even when it is empty.
            List<float> fanSpeedValues = qvdpPointsGenerals.Select(q => q.FanSpeed).Distinct().ToList();
            foreach (float fanspeed in fanSpeedValues)
            {
                validationMessages.Add(ValidateFanForEqualFlow(qvdpPointsGenerals, fanspeed));
            }

            return validationMessages;
        }

        /// <summary>
        /// Qv is squared directly, with no area, so here it is treated as the velocity. For
        /// example, Qv 10 gives 0.6·100 = 60, so a Dp of 50 fails and a Dp of 60 passes.
        /// </summary>
        public static ValidationItem ValidateStaticPressureVelocity(QvDpPoints qvdpDpPoints)
        {
            ErrorMessage errorMessage = ErrorMessage.NoErrors;
            double dp = qvdpDpPoints.Dp;
            double qv = qvdpDpPoints.Qv;

            double pressureResult = 0.6f * Math.Pow(qv, 2);
            if (dp < pressureResult)
                errorMessage = ErrorMessage.StaticPressureMustBeLargerThanDynamic;

            return new ValidationItem(ValidationTarget.StaticPressure, "")
            {
                SimpleErrorMessage = errorMessage
            };
        }

        public static ValidationItem ValidateStaticPressureFlow(QvDpPoints qvdpPoints, AirDeviceDimData airDeviceDimData)
        {
            ErrorMessage errorMessage = ErrorMessage.NoErrors;
            double d2 = 0;
            double d1 = 0;
            double area = 0;

            // With no dimension data, d1 and d2 stay 0 and area stays 0.
            if (airDeviceDimData != null)
            {
                d1 = airDeviceDimData.d1;
                d2 = airDeviceDimData.d2;
            }

            // When only d1 is set, the area is taken as a circle of diameter d1, with millimetres
            // converted to metres. For example, d1 200 gives a radius of 0.1 m and an area of
            // π·0.01 ≈ 0.0314 m².
            if (d1 > 0 && d2 == 0)
            {
                area = Math.PI * Math.Pow(((d1 / 2) / 1000), 2);
            }

            // When both sides are set, the area is a d1 × d2 rectangle. For example, 200 × 400 mm
            // gives 0.08 m². A d2 above 0 with d1 at or below 0 leaves the area at 0.
            if (d1 > 0 && d2 > 0)
            {
                area = (d1 / 1000) * (d2 / 1000);
            }

            // Qv is divided by 1000 before dividing by the area; 80 over 0.08 m2 gives 1.0. With
            // area at 0 no velocity can be worked out, so the Dp check is skipped and no error is
            // raised.
            double velocity = (qvdpPoints.Qv / 1000d) / area;

            // In double arithmetic, dividing by a zero area gives infinity or NaN instead of
            // throwing, which is why the area > 0 test on the next line matters.
            double pressureResult = 0.6f * Math.Pow(velocity, 2);
            if (area > 0 && qvdpPoints.Dp < pressureResult)
                errorMessage = ErrorMessage.StaticPressureMustBeLargerThanDynamic;

            return new ValidationItem(ValidationTarget.StaticPressure, "")
            {
                SimpleErrorMessage = errorMessage
            };
        }

        /// <summary>
        /// For rows at the given speed, a row is flagged when another row at that speed, as judged
        /// by Equals, has the same Qv. For example, at speed 1000 with Qv values 50, 50 and 80 at
        /// rows 0 to 2, rows 0 and 1 are flagged.
        /// </summary>
        public static ValidationItem ValidateFanForEqualFlow(List<QvDpPointsGeneral> qvdpPointsGeneral, float currentFanSpeed)
        {
            Dictionary<int, ErrorMessage> errorMessages = new Dictionary<int, ErrorMessage>();
            int index = 0;

            foreach (QvDpPointsGeneral qvDpPointsGeneral in qvdpPointsGeneral)
            {
                if (qvDpPointsGeneral.FanSpeed == currentFanSpeed)
                {
                    // Only rows with both Qv and Dp at -999 are skipped as the current row. The
                    // inner loop does not skip any rows.
                    if (qvDpPointsGeneral.Qv == -999f && qvDpPointsGeneral.Dp == -999f) { index++; continue; }
                    float currentfanqv = qvDpPointsGeneral.Qv;
                    foreach (QvDpPointsGeneral otherQvDpPointsGeneral in qvdpPointsGeneral)
                    {
                        if (!otherQvDpPointsGeneral.Equals(qvDpPointsGeneral))
                        {
                            if (otherQvDpPointsGeneral.FanSpeed == currentFanSpeed)
                            {
                                // The ContainsKey test gives each row at most one entry, however
                                // many matches it has.
                                if ((otherQvDpPointsGeneral.Qv.Equals(currentfanqv)) && !errorMessages.ContainsKey(index))
                                {
                                    errorMessages.Add(index, ErrorMessage.TwoEqualFlowValuesAreNotAllowed);
                                }
                            }
                        }
                    }
                }
                index++;
            }

            return new ValidationItem(ValidationTarget.EqualFlow, "")
            {
                RowErrorMessageDictionary = errorMessages
            };
        }

        /// <summary>
        /// For each non-blank row, this counts every non-blank row at the same FanSpeed, including
        /// the row itself, that has both Qv and Dp set (not -999).
        /// </summary>
        public static ValidationItem ValidateFanForMinimumValuePairs(List<QvDpPointsGeneral> qvdpPointsGenerals)
        {
            Dictionary<int, ErrorMessage> errorMessages = new Dictionary<int, ErrorMessage>();
            int index = 0;
            foreach (QvDpPointsGeneral firstQvDpPointsGeneral in qvdpPointsGenerals)
            {
                // Fully -999 rows are skipped, but index still advances so later keys keep
                // matching list positions.
                if (firstQvDpPointsGeneral.FanSpeed == -999f && firstQvDpPointsGeneral.Qv == -999f && firstQvDpPointsGeneral.Dp == -999f) { index++; continue; }
                float currentRPM = firstQvDpPointsGeneral.FanSpeed;
                int minimumvaluepaircounter = 0;
                foreach (QvDpPointsGeneral secondQvDpPointsGeneral in qvdpPointsGenerals)
                {
                    if (secondQvDpPointsGeneral.FanSpeed == -999f && secondQvDpPointsGeneral.Qv == -999f && secondQvDpPointsGeneral.Dp == -999f) continue;

                    bool hasQv = false;
                    bool hasDp = false;
                    if (secondQvDpPointsGeneral.FanSpeed == currentRPM)
                    {
                        if (secondQvDpPointsGeneral.Qv != -999f)
                        {
                            hasQv = true;
                        }
                        if (secondQvDpPointsGeneral.Dp != -999f)
                        {
                            hasDp = true;
                        }
                        if (hasQv && hasDp)
                        {
                            minimumvaluepaircounter++;
                        }
                    }
                }
                // For example, a speed with only two complete rows puts
                // AtLeastThreeValuePairsNeeded on every row at that speed, including rows that are
                // incomplete.
                if (minimumvaluepaircounter < 3)
                {
                    errorMessages.Add(index, ErrorMessage.AtLeastThreeValuePairsNeeded);
                }
                index++;
            }
            return new ValidationItem(ValidationTarget.MinimumValuePairs, "QvDpPoints")
            {
                RowErrorMessageDictionary = errorMessages
            };
        }

        /// <summary>
        /// Distinct fan speeds are counted over non-blank rows only, so a fully -999 row does not
        /// count as a second speed.
        /// </summary>
        public static ValidationItem ValidateForAtLeastTwoFanSpeeds(List<QvDpPointsGeneral> qvdpPointsGenerals)
        {
            Dictionary<int, ErrorMessage> errorMessages = new Dictionary<int, ErrorMessage>();
            int index = 0;
            // This list of speeds is built once, before the loop. If all non-blank rows share one
            // speed, every one of them is flagged, and an all-blank list gives no entries.
            List<float> distinctRpmvaluesInList = qvdpPointsGenerals.Where(q => !(q.FanSpeed == -999f && q.Qv == -999f && q.Dp == -999f)).Select(q => q.FanSpeed).Distinct().ToList();
            foreach (QvDpPointsGeneral qvDpPointsGeneral in qvdpPointsGenerals)
            {
                if (qvDpPointsGeneral.FanSpeed == -999f && qvDpPointsGeneral.Qv == -999f && qvDpPointsGeneral.Dp == -999f) { index++; continue; }
                if (distinctRpmvaluesInList.Count < 2)
                {
                    errorMessages.Add(index, ErrorMessage.AtLeastTwoFanSpeedsNeeded);
                }
                index++;
            }
            return new ValidationItem(ValidationTarget.MinimumFanSpeedValues, "QvDpPoints")
            {
                RowErrorMessageDictionary = errorMessages
            };
        }
    }
}
