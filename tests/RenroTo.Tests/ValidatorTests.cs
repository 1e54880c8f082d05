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

        private static bool HasFault(ValidationItem item)
        {
            return item.SimpleErrorMessage != ErrorMessage.NoErrors || item.RowErrorMessageDictionary.Count > 0;
        }

        [Fact]
        public void A_good_fan_curve_passes_and_a_negative_pressure_is_named_with_its_row()
        {
            Assert.All(QvDpPointsValidator.ValidateQvDpPointsFan(FanCurve(300)), item => Assert.False(HasFault(item)));

            ValidationItem fault = QvDpPointsValidator.ValidateQvDpPointsFan(FanCurve(-300)).Single(HasFault);
            Assert.Equal(ValidationTarget.Negative, fault.ValidationTarget);
            Assert.Equal(ErrorMessage.ValueIsNegative, fault.RowErrorMessageDictionary[1]);
        }
    }
}
