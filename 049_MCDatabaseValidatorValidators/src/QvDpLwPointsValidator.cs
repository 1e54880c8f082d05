/*
 * Checks rows of air flow (Qv), pressure (Dp) and eight octave-band sound power values (Lw63 to
 * Lw8000), and returns one ValidationItem per check. ValidateQvDpLwPoints serves air devices: for
 * a constant-flow damper it compares sound against Dp within groups of equal Qv, otherwise against
 * Qv within groups of equal fan speed. ValidateQvDpLwPointsFan serves fans. Most checks key their
 * errors by a row index that skips rows whose numeric fields all read -999, while the zero and
 * negative passes count every row. Results keyed by a Qv value, or carried as a plain message
 * list, come from the other checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RenroTo.Models.OverridedMagiQpd;
using MCDatabaseValidator.Models;

namespace MCDatabaseValidator.Validators
{
    /// <summary>
    /// Validator class for QvDpLwPoints.
    /// </summary>
    public static class QvDpLwPointsValidator
    {
        /// <summary>
        /// Validate the QvDpLwPoints generalVM, with the specified list of models.
        /// </summary>
        /// <param name="qvdpLwPointsGenerals">List of QvDpLwPointsGeneral models.</param>
        /// <param name="koctGenerals">List of KoctGeneral models.</param>
        /// <param name="airDeviceDimData">AirDeviceDimData model for the selected air device variant.</param>
        /// <param name="isConstantQvDamper">Bool for flow constant damper.</param>
        /// <param name="adpCurves">List of ADpCurves models </param>
        /// <returns>A list of ValidationItems for QvDpLwPoints.</returns>
        public static List<ValidationItem> ValidateQvDpLwPoints(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals, List<KoctGeneral> koctGenerals, AirDeviceDimData airDeviceDimData, bool isConstantQvDamper, List<ADpCurves> adpCurves)
        {
            // Items are appended in a fixed order; the number of items depends on
            // isConstantQvDamper and on whether adpCurves is null.
            var validationResults = new List<ValidationItem>();

            // Without a constant-flow damper, rows are grouped by fan speed and Lw is expected to
            // rise with Qv. Otherwise rows are grouped by Qv and Lw is expected to rise with Dp.
            if (!isConstantQvDamper)
            {
                validationResults.Add(ValidateForEqualFlow(qvdpLwPointsGenerals));
                validationResults.Add(ValidateForIncreasingLw(qvdpLwPointsGenerals, ValidatorEnums.ValidationTarget.IncreasingLwFlow));
            }
            else
            {
                // This runs Min and Max over rows with a non-empty Qv string, so it throws
                // InvalidOperationException when no such row exists.
                validationResults.Add(ValidateMinMaxAirFlow(qvdpLwPointsGenerals, airDeviceDimData));
                validationResults.Add(ValidateForAtLeastTwoPressurePoints(qvdpLwPointsGenerals));
                validationResults.Add(ValidateEqualPressureValues(qvdpLwPointsGenerals));
                validationResults.Add(ValidateForIncreasingLw(qvdpLwPointsGenerals, ValidatorEnums.ValidationTarget.IncreasingLwPressure));
            }

            validationResults.Add(ValidateForMinimumValuePairs(qvdpLwPointsGenerals));
            validationResults.Add(ValidateForSoundLevelOutOfRange(qvdpLwPointsGenerals));

            // When adpCurves is null the min/max pressure sound check is skipped and the result
            // holds one item fewer.
            if (adpCurves != null)
            {
                validationResults.Add(ValidateForSoundDataMissingForMaxMinPressure(qvdpLwPointsGenerals, adpCurves));
            }

            // Each row index gets at most one message, kept by priority: total sound level first,
            // then Qv zero, then Qv negative. Here the index counts every row, empty ones
            // included.
            var zeroErrorMessages = new Dictionary<int, ValidatorEnums.ErrorMessage>();
            var index = 0;
            qvdpLwPointsGenerals.ForEach(x =>
            {
                // CalculateCommonSoundLevel returns 0 when no band is positive, so a row with no
                // positive band reaches ValidateForZero with 0.
                var calculateCommonSoundLevelResult = GeneralValidations.ValidateForZero((float)CalculateCommonSoundLevel(x), string.Empty);
                if (calculateCommonSoundLevelResult.SimpleErrorMessage != ValidatorEnums.ErrorMessage.None)
                {
                    zeroErrorMessages.Add(index, calculateCommonSoundLevelResult.SimpleErrorMessage);
                }

                var qv = GeneralValidations.ValidateForZero(x.QvAsFloat, string.Empty);
                // The ContainsKey guard keeps the higher-priority message already stored and
                // prevents Dictionary.Add from throwing on a duplicate key.
                if (qv.SimpleErrorMessage != ValidatorEnums.ErrorMessage.None && !zeroErrorMessages.ContainsKey(index))
                {
                    zeroErrorMessages.Add(index, qv.SimpleErrorMessage);
                }   

                var qvNegativeValue = GeneralValidations.ValidateForNegativeValue(x.QvAsFloat, string.Empty);
                if (qvNegativeValue.SimpleErrorMessage != ValidatorEnums.ErrorMessage.None && !zeroErrorMessages.ContainsKey(index))
                {
                    zeroErrorMessages.Add(index, qvNegativeValue.SimpleErrorMessage);
                }

                index++;
            });
            validationResults.Add(new ValidationItem(ValidatorEnums.ValidationTarget.Zero, "QvDpLwPoints")
            {
                RowErrorMessageDictionary = zeroErrorMessages
            });

            return validationResults;
        }

        /// <summary>
        /// Validate the QvDpLwPoints of a fan, with the specified list of models.
        /// </summary>
        /// <param name="qvdpLwPointsGenerals">List of QvDpLwPointsGeneral models.</param>
        /// <param name="airDeviceDimData">AirDeviceDimData model for the selected air device variant.</param>
        /// <param name="qvdpPointsGenerals">List of QvDpPointsGeneral models.</param>
        /// <returns>A list of ValidationItems for QvDpLwPoints.</returns>
        public static List<ValidationItem> ValidateQvDpLwPointsFan(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals, AirDeviceDimData airDeviceDimData, List<QvDpPointsGeneral> qvdpPointsGenerals)
        {
            // Three separate items all carry ValidationTarget.Zero: Qv zero, fan speed negative,
            // and total sound level zero. Their indices count every row, empty ones included.
            var validationResults = new List<ValidationItem>();

            var qvZeroItem = new ValidationItem(ValidatorEnums.ValidationTarget.Zero, "QvDpLwPoints")
            {
                RowErrorMessageDictionary = new Dictionary<int, ValidatorEnums.ErrorMessage>()
            };
            var index = 0;
            qvdpLwPointsGenerals.ForEach(x =>
            {
                // Unlike the other ValidateForZero calls in this class, this one passes
                // "QvDpLwPoints" as its second argument instead of an empty string.
                var qvZeroResult = GeneralValidations.ValidateForZero(x.QvAsFloat, "QvDpLwPoints");
                if (qvZeroResult.SimpleErrorMessage != ValidatorEnums.ErrorMessage.None)
                {
                    // Each index is visited once in this pass, so Add needs no ContainsKey guard.
                    qvZeroItem.RowErrorMessageDictionary.Add(index, qvZeroResult.SimpleErrorMessage);
                }

                index++;
            });
            validationResults.Add(qvZeroItem);

            var negativeErrorMessages = new Dictionary<int, ValidatorEnums.ErrorMessage>();
            index = 0;
            qvdpLwPointsGenerals.ForEach(x =>
            {
                // Only fan speed is tested for a negative value here. The fan path has no Qv
                // negative check.
                var fanSpeedNegativeValue = GeneralValidations.ValidateForNegativeValue(x.FanSpeedAsFloat, string.Empty).SimpleErrorMessage;
                if (fanSpeedNegativeValue != ValidatorEnums.ErrorMessage.None)
                {
                    negativeErrorMessages.Add(index, fanSpeedNegativeValue);
                }

                index++;
            });
            validationResults.Add(new ValidationItem(ValidatorEnums.ValidationTarget.Zero, "QvDpLwPoints")
            {
                RowErrorMessageDictionary = negativeErrorMessages
            });

            // The fan path always groups by fan speed, so equal-flow and value-pair checks run
            // regardless of damper type.
            validationResults.Add(ValidateForEqualFlow(qvdpLwPointsGenerals));
            validationResults.Add(ValidateForMinimumValuePairs(qvdpLwPointsGenerals));
            validationResults.Add(ValidateForSoundDataInEveryFanSpeed(qvdpLwPointsGenerals, qvdpPointsGenerals));
            validationResults.Add(ValidateForSoundLevelOutOfRange(qvdpLwPointsGenerals));

            var zeroErrorMessages = new Dictionary<int, ValidatorEnums.ErrorMessage>();
            index = 0;
            qvdpLwPointsGenerals.ForEach(x =>
            {
                var commonSoundLevelZero = GeneralValidations.ValidateForZero((float)CalculateCommonSoundLevel(x), string.Empty).SimpleErrorMessage;
                if (commonSoundLevelZero != ValidatorEnums.ErrorMessage.None)
                {
                    zeroErrorMessages.Add(index, commonSoundLevelZero);
                }

                index++;
            });
            validationResults.Add(new ValidationItem(ValidatorEnums.ValidationTarget.Zero, "QvDpLwPoints")
            {
                RowErrorMessageDictionary = zeroErrorMessages
            });

            return validationResults;
        }

        /// <summary>
        /// With zero or one KoctGeneral row every point passes. With two or more, each non-empty
        /// point's FanSpeed must equal the A value of some KoctGeneral row.
        /// </summary>
        public static ValidationItem ValidateForFanSpeedMissingInKoctTable(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals, List<KoctGeneral> koctGenerals)
        {
            var errorMessages = new Dictionary<int, ValidatorEnums.ErrorMessage>();
            var index = 0;
            foreach (var point in qvdpLwPointsGenerals)
            {
                if (!IsEmpty(point))
                {
                    var fanSpeedExists = true;
                    var fanSpeed = point.FanSpeed;

                    if (koctGenerals.Count > 1)
                    {
                        fanSpeedExists = false;
                        foreach (var koctPoint in koctGenerals)
                        {
                            // The match uses Equals, so A and FanSpeed must compare equal by that
                            // method's rules for their types.
                            if (koctPoint.A.Equals(fanSpeed))
                            {
                                fanSpeedExists = true;
                                break;
                            }
                        }
                    }

                    if (!fanSpeedExists)
                    {
                        errorMessages.Add(index, ValidatorEnums.ErrorMessage.FanSpeedMissingInKoctTable);
                    }

                    // Only non-empty rows advance the index, so error keys line up with the
                    // non-empty rows in list order.
                    index++;
                }
            }
            return new ValidationItem(ValidatorEnums.ValidationTarget.FanSpeedMissing, "QvDpLwPoints")
            {
                RowErrorMessageDictionary = errorMessages
            };
        }

        /// <summary>
        /// Compares every non-empty row with every other row, which is O(n²). A row is flagged when
        /// another row with an equal FanSpeed has the identical Qv string.
        /// </summary>
        public static ValidationItem ValidateForEqualFlow(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals)
        {
            var errorMessages = new Dictionary<int, ValidatorEnums.ErrorMessage>();
            var index = 0;
            foreach (var point in qvdpLwPointsGenerals)
            {
                if (!IsEmpty(point))
                {
                    var qv = point.Qv;

                    foreach (var innerPoint in qvdpLwPointsGenerals)
                    {
                        // Qv is compared as a string, so "100" and "100.0" do not count as equal.
                        // Rows with an empty Qv are never flagged. A row is excluded from matching
                        // itself through Equals.
                        if (!innerPoint.Equals(point) && innerPoint.FanSpeed.Equals(point.FanSpeed) &&
                            qv != string.Empty
                            && innerPoint.Qv.Equals(qv) &&
                            !errorMessages.ContainsKey(index))
                        {
                            // Both rows of an equal pair get flagged, each at its own index. The
                            // ContainsKey guard stops a third equal row from adding a duplicate
                            // key.
                            errorMessages.Add(index, ValidatorEnums.ErrorMessage.TwoEqualFlowValuesAreNotAllowed);
                        }
                    }

                    index++;
                }
            }
            return new ValidationItem(ValidatorEnums.ValidationTarget.EqualFlow, "QvDpLwPoints")
            {
                RowErrorMessageDictionary = errorMessages
            };
        }

        /// <summary>
        /// A row is flagged when any other row in its group breaks the rule that Lw rises together
        /// with the compare value. For IncreasingLwFlow the group key is FanSpeed and the compare
        /// value is QvAsFloat. For any other target the group key is the Qv string and the compare
        /// value is DpAsFloat.
        /// </summary>
        public static ValidationItem ValidateForIncreasingLw(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals, ValidatorEnums.ValidationTarget validationTarget)
        {
            var errorMessages = new Dictionary<int, ValidatorEnums.ErrorMessage>();
            var index = 0;
            var isFlowTarget = validationTarget == ValidatorEnums.ValidationTarget.IncreasingLwFlow;
            foreach (var point in qvdpLwPointsGenerals)
            {
                if (!IsEmpty(point))
                {
                    var compareValue = isFlowTarget ? point.QvAsFloat : point.DpAsFloat;

                    // The inner loop does not skip empty rows, so an empty row with a matching
                    // group key is still compared.
                    foreach (var innerPoint in qvdpLwPointsGenerals)
                    {
                        var innerGroupValue = isFlowTarget ? innerPoint.FanSpeed : innerPoint.Qv;
                        var outerGroupValue = isFlowTarget ? point.FanSpeed : point.Qv;
                        if (!innerPoint.Equals(point) && innerGroupValue.Equals(outerGroupValue))
                        {
                            var innerCompareValue = isFlowTarget ? innerPoint.QvAsFloat : innerPoint.DpAsFloat;
                            // CheckForIncreasingLw returns true on a violation. The pair is
                            // checked from each side in turn, so both rows usually end up flagged.
                            if (CheckForIncreasingLw(innerCompareValue, innerPoint, compareValue, point))
                            {
                                if (!errorMessages.ContainsKey(index))
                                {
                                    errorMessages.Add(index, ValidatorEnums.ErrorMessage.LwValueMustIncrease);
                                }
                            }
                        }
                    }

                    index++;
                }
            }

            return new ValidationItem(validationTarget, "QvDpLwPoints")
            {
                RowErrorMessageDictionary = errorMessages
            };
        }

        /// <summary>
        /// A non-empty row needs at least two rows with the same FanSpeedAsFloat, itself included,
        /// whose Qv and Dp both parse as floats. For example, rows at fan speed 50 with Qv/Dp
        /// "100"/"20" and "150"/"" count only 1, so both are flagged.
        /// </summary>
        public static ValidationItem ValidateForMinimumValuePairs(List<QvDpLwPointsGeneral> qvdpLwPointsGeneral)
        {
            var errorMessages = new Dictionary<int, ValidatorEnums.ErrorMessage>();
            var index = 0;
            foreach (var point in qvdpLwPointsGeneral)
            {
                if (!IsEmpty(point))
                {
                    var fanSpeed = point.FanSpeedAsFloat;

                    var matchingPointCount = 0;
                    foreach (var innerPoint in qvdpLwPointsGeneral)
                    {
                        if (innerPoint.FanSpeedAsFloat.Equals(fanSpeed))
                        {
                            var qvPointIsValid = false;
                            var dpPointIsValid = false;

                            // Commas become dots before parsing with the invariant culture, so
                            // "1,5" parses as 1.5. The inner loop does not skip empty rows, so
                            // their Qv and Dp strings still count if they parse.
                            if (float.TryParse(innerPoint.Qv.Replace(",", "."), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out var qvPointAsFloat))
                            {
                                qvPointIsValid = true;
                            }

                            if (float.TryParse(innerPoint.Dp.Replace(",", "."), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out var dpPointAsFloat))
                            {
                                dpPointIsValid = true;
                            }

                            if (qvPointIsValid && dpPointIsValid)
                            {
                                matchingPointCount++;
                            }
                        }
                    }

                    if (matchingPointCount < 2)
                    {
                        errorMessages.Add(index, ValidatorEnums.ErrorMessage.AtLeastTwoValuePairsNeeded);
                    }

                    index++;
                }
            }

            return new ValidationItem(ValidatorEnums.ValidationTarget.MinimumValuePairs, "QvDpLwPoints")
            {
                RowErrorMessageDictionary = errorMessages
            };
        }

        /// <summary>
        /// Returns at most one message, in SimpleErrorMessageList instead of a per-row dictionary.
        /// Each QvDpPointsGeneral fan speed must appear among the distinct fan speeds of the sound
        /// rows.
        /// </summary>
        public static ValidationItem ValidateForSoundDataInEveryFanSpeed(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals, List<QvDpPointsGeneral> qvdpPointsGenerals)
        {
            var errorMessages = new List<ValidatorEnums.ErrorMessage>();

            // When there are no sound rows or no QvDp points, the check returns an empty message
            // list.
            if (qvdpLwPointsGenerals != null && qvdpLwPointsGenerals.Any() && qvdpPointsGenerals.Any())
            {
                // Fan speeds of empty sound rows are included, so an empty row at a fan speed
                // still counts as covering it.
                var soundFanSpeeds = qvdpLwPointsGenerals.Select(q => q.FanSpeedAsFloat).Distinct().ToList();

                var everyFanSpeedHasSoundData = true;
                foreach (var point in qvdpPointsGenerals)
                {
                    if (!soundFanSpeeds.Contains(point.FanSpeed))
                    {
                        everyFanSpeedHasSoundData = false;
                        break;
                    }
                }

                // If every sound row is empty, no error is raised. A table with no sound data at
                // all is accepted; only partial coverage is reported.
                var isEverySoundDataEmpty = qvdpLwPointsGenerals.FirstOrDefault(x => !IsEmpty(x)) == null;

                if (!everyFanSpeedHasSoundData && !isEverySoundDataEmpty)
                {
                    errorMessages.Add(ValidatorEnums.ErrorMessage.SoundDataForEveryFanSpeedRequired);
                }
            }

            return new ValidationItem(ValidatorEnums.ValidationTarget.SoundDataMissing, "QvDpLwPoints")
            {
                SimpleErrorMessageList = errorMessages
            };
        }

        public static ValidationItem ValidateForSoundLevelOutOfRange(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals)
        {
            var errorMessages = new Dictionary<int, ValidatorEnums.ErrorMessage>();
            var index = 0;
            foreach (var point in qvdpLwPointsGenerals)
            {
                if (!IsEmpty(point))
                {
                    // A band reading -999 is skipped. Any other value must lie in 0 to 200
                    // inclusive, so 201 or -5 flags the row and only one message is added per row.
                    if ((point.Lw63AsLong != -999 && (point.Lw63AsLong < 0 || point.Lw63AsLong > 200))
                        || (point.Lw125AsLong != -999 && (point.Lw125AsLong < 0 || point.Lw125AsLong > 200))
                        || (point.Lw250AsLong != -999 && (point.Lw250AsLong < 0 || point.Lw250AsLong > 200))
                        || (point.Lw500AsLong != -999 && (point.Lw500AsLong < 0 || point.Lw500AsLong > 200))
                        || (point.Lw1000AsLong != -999 && (point.Lw1000AsLong < 0 || point.Lw1000AsLong > 200))
                        || (point.Lw2000AsLong != -999 && (point.Lw2000AsLong < 0 || point.Lw2000AsLong > 200))
                        || (point.Lw4000AsLong != -999 && (point.Lw4000AsLong < 0 || point.Lw4000AsLong > 200))
                        || (point.Lw8000AsLong != -999 && (point.Lw8000AsLong < 0 || point.Lw8000AsLong > 200)))
                    {
                        errorMessages.Add(index, ValidatorEnums.ErrorMessage.ValueForSoundLevelOutOfRange);
                    }

                    index++;
                }
            }

            return new ValidationItem(ValidatorEnums.ValidationTarget.SoundLevelOutOfRange, "QvDpLwPoints")
            {
                RowErrorMessageDictionary = errorMessages
            };
        }

        /// <summary>
        /// Takes the lowest and highest a across the curves and requires some sound row whose
        /// FanSpeedAsFloat equals each of them exactly. Each missing end adds its own message, and
        /// nothing is reported when every sound row is empty.
        /// </summary>
        public static ValidationItem ValidateForSoundDataMissingForMaxMinPressure(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals, List<ADpCurves> adpCurves)
        {
            var errorMessages = new List<ValidatorEnums.ErrorMessage>();

            if (qvdpLwPointsGenerals != null && qvdpLwPointsGenerals.Any() && adpCurves.Any())
            {
                var minFanSpeed = adpCurves.Min(x => x.a);
                var maxFanSpeed = adpCurves.Max(x => x.a);
                var minPressure = qvdpLwPointsGenerals.FirstOrDefault(x => x.FanSpeedAsFloat == minFanSpeed);
                var maxPressure = qvdpLwPointsGenerals.FirstOrDefault(x => x.FanSpeedAsFloat == maxFanSpeed);

                // Each of these flags is true when a matching row was found, so the errors below
                // fire when no row matches. A matching row that is itself empty still satisfies
                // the check.
                var isMinPressureEmpty = minPressure != null;
                var isMaxPressureEmpty = maxPressure != null;

                var isEverySoundDataEmpty = qvdpLwPointsGenerals.FirstOrDefault(x => !IsEmpty(x)) == null;

                if (!isMinPressureEmpty && !isEverySoundDataEmpty)
                {
                    errorMessages.Add(ValidatorEnums.ErrorMessage.MinAdjustmentValueMissing);
                }

                if (!isMaxPressureEmpty && !isEverySoundDataEmpty)
                {
                    errorMessages.Add(ValidatorEnums.ErrorMessage.MaxAdjustmentValueMissing);
                }
            }

            return new ValidationItem(ValidatorEnums.ValidationTarget.SoundDataMissingForMaxMinPressure, "QvDpLwPoints")
            {
                SimpleErrorMessageList = errorMessages
            };
        }

        /// <summary>
        /// The lowest and highest Qv among rows with a non-empty Qv string must match qvmin and
        /// qvmax after both are rounded to two decimals. For example, a minimum of 12.004 and a
        /// qvmin of 12.0 both round to 12.00 and pass, but 12.02 would add
        /// LowestFlowMustEqualQvMin.
        /// </summary>
        public static ValidationItem ValidateMinMaxAirFlow(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals,
            AirDeviceDimData airDeviceDimData)
        {
            var errorMessages = new List<ValidatorEnums.ErrorMessage>();
            var minQv = qvdpLwPointsGenerals.Where(x => x.Qv != string.Empty).Min(x => x.QvAsFloat);
            var maxQv = qvdpLwPointsGenerals.Where(x => x.Qv != string.Empty).Max(x => x.QvAsFloat);

            // Math.Round uses banker's rounding by default, and the float Qv values are widened to
            // double before rounding.
            var WrongMinFlow = Math.Round(minQv, 2) != Math.Round(airDeviceDimData.qvmin, 2);
            var WrongMaxFlow = Math.Round(maxQv, 2) != Math.Round(airDeviceDimData.qvmax, 2);

            if (WrongMinFlow)
            {
                errorMessages.Add(ValidatorEnums.ErrorMessage.LowestFlowMustEqualQvMin);
            }

            if (WrongMaxFlow)
            {
                errorMessages.Add(ValidatorEnums.ErrorMessage.HighestFlowMustEqualQvMax);
            }


            return new ValidationItem(ValidatorEnums.ValidationTarget.MinMaxAirFlows, "QvDpLwPoints")
            {
                SimpleErrorMessageList = errorMessages
            };
        }

        /// <summary>
        /// Check always if two qv point haven't same dp value.
        /// </summary>
        /// <param name="qvdpLwPointsGenerals">List of QvDpLwPointsGeneral model.</param>
        /// <returns>A validation result object.</returns>
        public static ValidationItem ValidateForAtLeastTwoPressurePoints(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals)
        {
            // Errors are keyed by the Qv value itself, not by row index. For example, Qv values
            // 100, 100 and 200 flag only 200. Rows are not filtered for emptiness, so a lone empty
            // row forms its own group at -999.
            var errorMessages = new Dictionary<float, ValidatorEnums.ErrorMessage>();
            foreach (var airFlowValue in
                qvdpLwPointsGenerals.GroupBy(point => point.QvAsFloat, point => point.QvAsFloat)
                    .Select(airFlowGroup => new { airFlowGroup, count = airFlowGroup.Count() })
                    .Select(@t => new { Value = @t.airFlowGroup.Key, Count = @t.count }).Where(x => x.Count < 2)
                    .ToList())
            {
                // GroupBy yields each key once, so Add cannot hit a duplicate key here.
                errorMessages.Add(airFlowValue.Value, ValidatorEnums.ErrorMessage.TwoPressureLossPointsRequired);
            }

            return new ValidationItem(ValidatorEnums.ValidationTarget.AtleastTwoPressurePoints, "QvDpLwPoints")
            {
                FloatValueErrorMessageDictionary = errorMessages
            };
        }

        /// <summary>
        /// Check always if two dp point haven't same qv value.
        /// </summary>
        /// <param name="qvdpLwPointsGenerals">List of QvDpLwPointsGeneral model.</param>
        /// <returns>A validation result object.</returns>
        public static ValidationItem ValidateEqualPressureValues(List<QvDpLwPointsGeneral> qvdpLwPointsGenerals)
        {
            // Flags each Qv whose exact (Dp, Qv) pair appears on more than one row. For example,
            // two rows with Qv 100 and Dp 20 flag 100, while Qv 100 with Dp 20 and Dp 30 do not.
            var errorMessages = new Dictionary<float, ValidatorEnums.ErrorMessage>();
            foreach (var airFlowValue in
                qvdpLwPointsGenerals
                    .GroupBy(point => new { point.DpAsFloat, point.QvAsFloat })
                    .Select(pressureLossGroup => new { pressureLossGroup, count = pressureLossGroup.Count() })
                    .Select(@t => new { Qv = @t.pressureLossGroup.Key.QvAsFloat, Dp = @t.pressureLossGroup.Key.DpAsFloat, Count = @t.count })
                    .Where(x => x.Count > 1))
            {
                // The indexer is used because two duplicated pairs can share one Qv with different
                // Dp values. Add would throw on the second; this keeps one message instead.
                errorMessages[airFlowValue.Qv] = ValidatorEnums.ErrorMessage.PressureLossValuesCannotBeEqual;
            }

            return new ValidationItem(ValidatorEnums.ValidationTarget.EqualPressureValue, "QvDpLwPoints")
            {
                FloatValueErrorMessageDictionary = errorMessages
            };
        }

        /// <summary>
        /// A row is empty only when Dp, Qv and all eight bands read -999. FanSpeed is not examined,
        /// so a row with only a fan speed still counts as empty.
        /// </summary>
        private static bool IsEmpty(QvDpLwPointsGeneral qvdplwPointsGeneralVM)
        {
            return qvdplwPointsGeneralVM.DpAsFloat == -999 &&
                   qvdplwPointsGeneralVM.QvAsFloat == -999 &&
                   qvdplwPointsGeneralVM.Lw63AsLong == -999 &&
                   qvdplwPointsGeneralVM.Lw125AsLong == -999 &&
                   qvdplwPointsGeneralVM.Lw250AsLong == -999 &&
                   qvdplwPointsGeneralVM.Lw500AsLong == -999 &&
                   qvdplwPointsGeneralVM.Lw1000AsLong == -999 &&
                   qvdplwPointsGeneralVM.Lw2000AsLong == -999 &&
                   qvdplwPointsGeneralVM.Lw4000AsLong == -999 &&
                   qvdplwPointsGeneralVM.Lw8000AsLong == -999;
        }

        /// <summary>
        /// Returns true when the pair violates the rising-sound rule, and false when the compare
        /// values are equal. If inner &gt; outer, bands 125 to 4000 must all be strictly higher on
        /// inner. Bands 63 and 8000 may also be equal, or zero on either row.
        /// </summary>
        private static bool CheckForIncreasingLw(float inner, QvDpLwPointsGeneral innerLwPoints, float outer, QvDpLwPointsGeneral outerLwPoints)
        {
            if (inner > outer)
            {
                if (innerLwPoints.Lw63AsLong >= outerLwPoints.Lw63AsLong ||
                    innerLwPoints.Lw63AsLong == 0 ||
                    outerLwPoints.Lw63AsLong == 0)
                {
                    // Example: inner Qv 200 against outer Qv 100, with every middle band 3 dB
                    // higher, Lw63 equal and Lw8000 lower but 0 on outer, gives false. If instead
                    // Lw1000 were equal, the result would be true.
                    if (innerLwPoints.Lw125AsLong > outerLwPoints.Lw125AsLong &&
                        innerLwPoints.Lw250AsLong > outerLwPoints.Lw250AsLong &&
                        innerLwPoints.Lw500AsLong > outerLwPoints.Lw500AsLong &&
                        innerLwPoints.Lw1000AsLong > outerLwPoints.Lw1000AsLong &&
                        innerLwPoints.Lw2000AsLong > outerLwPoints.Lw2000AsLong &&
                        innerLwPoints.Lw4000AsLong > outerLwPoints.Lw4000AsLong)
                    {
                        if (innerLwPoints.Lw8000AsLong >= outerLwPoints.Lw8000AsLong ||
                            innerLwPoints.Lw8000AsLong == 0 ||
                            outerLwPoints.Lw8000AsLong == 0)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            // This mirrors the branch above for an inner value below outer: middle bands must be
            // strictly lower, and 63 and 8000 may be lower, equal or zero.
            if (inner < outer)
            {
                if (innerLwPoints.Lw63AsLong <= outerLwPoints.Lw63AsLong ||
                    innerLwPoints.Lw63AsLong == 0 ||
                    outerLwPoints.Lw63AsLong == 0)
                {
                    if (innerLwPoints.Lw125AsLong < outerLwPoints.Lw125AsLong &&
                        innerLwPoints.Lw250AsLong < outerLwPoints.Lw250AsLong &&
                        innerLwPoints.Lw500AsLong < outerLwPoints.Lw500AsLong &&
                        innerLwPoints.Lw1000AsLong < outerLwPoints.Lw1000AsLong &&
                        innerLwPoints.Lw2000AsLong < outerLwPoints.Lw2000AsLong &&
                        innerLwPoints.Lw4000AsLong < outerLwPoints.Lw4000AsLong)
                    {
                        if (innerLwPoints.Lw8000AsLong <= outerLwPoints.Lw8000AsLong ||
                            innerLwPoints.Lw8000AsLong == 0 ||
                            outerLwPoints.Lw8000AsLong == 0)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds bands on an energy basis, 10·log10(Σ10^(Lw/10)), over positive bands only, and
        /// rounds to a whole number. For example, two bands at 60 give 10·log10(2·10⁶) ≈ 63.01,
        /// which returns 63.
        /// </summary>
        private static double CalculateCommonSoundLevel(QvDpLwPointsGeneral qvdpLwPointsGeneral)
        {
            double totalSoundLevel = 0;

            // The band is held as a double so that lw63 / 10 is floating-point division, not
            // integer division of the long value.
            double lw63 = qvdpLwPointsGeneral.Lw63AsLong;
            if (lw63 > 0)
            {
                totalSoundLevel += Math.Pow(10, (lw63 / 10));
            }

            double lw125 = qvdpLwPointsGeneral.Lw125AsLong;
            if (lw125 > 0)
            {
                totalSoundLevel += Math.Pow(10, (lw125 / 10));
            }

            double lw250 = qvdpLwPointsGeneral.Lw250AsLong;
            if (lw250 > 0)
            {
                totalSoundLevel += Math.Pow(10, (lw250 / 10));
            }

            double lw500 = qvdpLwPointsGeneral.Lw500AsLong;
            if (lw500 > 0)
            {
                totalSoundLevel += Math.Pow(10, (lw500 / 10));
            }

            double lw1000 = qvdpLwPointsGeneral.Lw1000AsLong;
            if (lw1000 > 0)
            {
                totalSoundLevel += Math.Pow(10, (lw1000 / 10));
            }

            double lw2000 = qvdpLwPointsGeneral.Lw2000AsLong;
            if (lw2000 > 0)
            {
                totalSoundLevel += Math.Pow(10, (lw2000 / 10));
            }

            double lw4000 = qvdpLwPointsGeneral.Lw4000AsLong;
            if (lw4000 > 0)
            {
                totalSoundLevel += Math.Pow(10, (lw4000 / 10));
            }

            double lw8000 = qvdpLwPointsGeneral.Lw8000AsLong;
            if (lw8000 > 0)
            {
                totalSoundLevel += Math.Pow(10, (lw8000 / 10));
            }

            // When no band is positive the sum stays 0 and the result is 0, which avoids Log10(0)
            // returning negative infinity.
            double finalSoundLevel = 0;
            if (totalSoundLevel > 0)
            {
                finalSoundLevel = 10 * Math.Log10(totalSoundLevel);
            }

            return Math.Round(finalSoundLevel, 0);
        }
    }
}
