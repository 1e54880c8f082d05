/*
 * Runs the database validators on small hand-built point lists and one phase count, then checks
 * the ValidationItem results they return. Each item carries a target, a simple message, and
 * message dictionaries keyed by row index or by value. The tests assert which kind of fault is
 * reported and under which zero-based row or value it is filed.
 */
using System.Collections.Generic;
using System.Linq;
using MCDatabaseValidator.Models;
using MCDatabaseValidator.Validators;
using RenroTo.Models.OverridedMagiQpd;
using Xunit;
using static MCDatabaseValidator.ValidatorEnums;

namespace RenroTo.Tests
{
    public class ValidatorTests
    {
        /// <summary>
        /// The six points fall into two groups of three by first value, 50 and 100. Within each
        /// group the third value rises and the fourth falls. Only the second point's fourth value
        /// varies, so a test can make row 1 alone faulty.
        /// </summary>
        private static List<QvDpPointsGeneral> FanCurve(float dpOfSecondPoint)
        {
            return new List<QvDpPointsGeneral>
            {
                new QvDpPointsGeneral(50, 230, 0.2f, 400),
                new QvDpPointsGeneral(50, 230, 0.4f, dpOfSecondPoint),
                new QvDpPointsGeneral(50, 230, 0.6f, 150),
                new QvDpPointsGeneral(100, 230, 0.4f, 600),
                new QvDpPointsGeneral(100, 230, 0.8f, 420),
                new QvDpPointsGeneral(100, 230, 1.2f, 200),
            };
        }

        /// <summary>
        /// A fault can be reported either as a simple message or as row entries, so both must be
        /// checked to catch every fault.
        /// </summary>
        private static bool HasFault(ValidationItem item)
        {
            return item.SimpleErrorMessage != ErrorMessage.NoErrors || item.RowErrorMessageDictionary.Count > 0;
        }

        [Fact]
        public void A_good_fan_curve_passes_and_a_negative_pressure_is_named_with_its_row()
        {
            Assert.All(QvDpPointsValidator.ValidateQvDpPointsFan(FanCurve(300)), item => Assert.False(HasFault(item)));

            // Exactly one item may report a fault. Key 1 is the zero-based index of the second
            // point in FanCurve.
            ValidationItem fault = QvDpPointsValidator.ValidateQvDpPointsFan(FanCurve(-300)).Single(HasFault);
            Assert.Equal(ValidationTarget.Negative, fault.ValidationTarget);
            Assert.Equal(ErrorMessage.ValueIsNegative, fault.RowErrorMessageDictionary[1]);
        }

        [Fact]
        public void A_zero_pressure_on_a_later_point_is_named_with_its_row()
        {
            var points = new List<QvDpPoints>
            {
                new QvDpPoints { Qv = 0.1f, Dp = 20 },
                new QvDpPoints { Qv = 0.2f, Dp = 40 },
                new QvDpPoints { Qv = 0.3f, Dp = 0 },
            };

            // The zero pressure is on the third point, so its row key is 2.
            ValidationItem zero = QvDpPointsValidator.ValidateQvDpPoints(points, null, false, false, false).Single(i => i.ValidationTarget == ValidationTarget.Zero);

            Assert.Equal(new[] { 2 }, zero.RowErrorMessageDictionary.Keys);
        }

        [Fact]
        public void A_flow_based_static_pressure_check_without_device_dimensions_raises_no_error()
        {
            var points = new List<QvDpPoints>
            {
                new QvDpPoints { Qv = 50, Dp = 20 },
                new QvDpPoints { Qv = 100, Dp = 40 },
            };

            // With the last three flags set and null passed for the device data, no StaticPressure
            // item should be produced at all.
            List<ValidationItem> items = QvDpPointsValidator.ValidateQvDpPoints(points, null, true, true, true);

            Assert.DoesNotContain(items, i => i.ValidationTarget == ValidationTarget.StaticPressure);
        }

        [Fact]
        public void A_fan_curve_with_one_speed_and_a_blank_row_is_asked_for_a_second_speed_on_its_rows()
        {
            List<QvDpPointsGeneral> curve = FanCurve(300).Take(3).ToList();
            // Inserting the -999 row at index 0 shifts the three real points to rows 1 to 3. The
            // blank row itself gets no entry.
            curve.Insert(0, new QvDpPointsGeneral(-999, -999, -999, -999));

            ValidationItem speeds = QvDpPointsValidator.ValidateForAtLeastTwoFanSpeeds(curve);

            Assert.Equal(new[] { 1, 2, 3 }, speeds.RowErrorMessageDictionary.Keys);
        }

        [Fact]
        public void Two_repeated_pressure_points_at_one_flow_are_named_once_by_their_flow()
        {
            var points = new List<QvDpLwPointsGeneral>
            {
                new QvDpLwPointsGeneral(50, 0, 0.1, 20, 40, 40, 40, 40, 40, 40, 40, 40),
                new QvDpLwPointsGeneral(50, 0, 0.1, 20, 40, 40, 40, 40, 40, 40, 40, 40),
                new QvDpLwPointsGeneral(50, 0, 0.1, 60, 45, 45, 45, 45, 45, 45, 45, 45),
                new QvDpLwPointsGeneral(50, 0, 0.1, 60, 45, 45, 45, 45, 45, 45, 45, 45),
            };

            // The four points form two duplicated pairs that share their leading values. The
            // value-keyed dictionary must therefore hold a single entry covering both pairs.
            ValidationItem equal = QvDpLwPointsValidator.ValidateEqualPressureValues(points);

            Assert.Equal(ErrorMessage.PressureLossValuesCannotBeEqual, Assert.Single(equal.FloatValueErrorMessageDictionary).Value);
        }

        [Fact]
        public void Four_phases_are_out_of_range_on_the_phase_count_field()
        {
            // With a count of 4, the item holds exactly one ValueOutOfRange in its simple message
            // list and names the countOfPhases field.
            ValidationItem phases = ElectricalValidator.ValidateCountOfPhases(4);

            Assert.Equal(ErrorMessage.ValueOutOfRange, Assert.Single(phases.SimpleErrorMessageList));
            Assert.Equal("countOfPhases", phases.FieldName);
        }
    }
}
