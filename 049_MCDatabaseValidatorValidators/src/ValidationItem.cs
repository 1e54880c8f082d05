// One result of a validator: the check and field it concerns and the faults it found (one, a list, or one a row).
using System.Collections.Generic;
using static MCDatabaseValidator.ValidatorEnums;

namespace MCDatabaseValidator.Models
{
    public class ValidationItem
    {
        public ValidationItem(ValidationTarget validationTarget, string fieldName)
        {
            ValidationTarget = validationTarget;
            FieldName = fieldName;
            SimpleErrorMessage = ErrorMessage.NoErrors;
            SimpleErrorMessageList = new List<ErrorMessage>();
            RowErrorMessageDictionary = new Dictionary<int, ErrorMessage>();
            FloatValueErrorMessageDictionary = new Dictionary<float, ErrorMessage>();
        }

        public ValidationTarget ValidationTarget { get; }

        public string FieldName { get; }

        public ErrorMessage SimpleErrorMessage { get; set; }

        public List<ErrorMessage> SimpleErrorMessageList { get; set; }

        /// <summary>Faults by row index of a table value.</summary>
        public Dictionary<int, ErrorMessage> RowErrorMessageDictionary { get; set; }

        /// <summary>Faults by the value (such as a flow) of a table row.</summary>
        public Dictionary<float, ErrorMessage> FloatValueErrorMessageDictionary { get; set; }
    }
}
