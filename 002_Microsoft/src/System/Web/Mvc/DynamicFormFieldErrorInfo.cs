/*
 * Records one posted field's name, the value it arrived with and any error messages for it, so a
 * redisplayed form can show both; only code inside its assembly can create it.
 */
using System.Collections.Generic;

namespace System.Web.Mvc {
    public class DynamicFormFieldErrorInfo {
        internal DynamicFormFieldErrorInfo(string fieldName, string previousValue) {
            FieldName = fieldName;
            PreviousValue = previousValue;
            ErrorMessages = new List<string>();
        }

        public string FieldName {
            get;
            private set;
        }

        public IList<string> ErrorMessages {
            get;
            private set;
        }

        public string PreviousValue {
            get;
            private set;
        }
    }
}
