/*
 * Collects entity-level messages and per-field errors for one form post, seeding a field entry,
 * with its posted value, for every key in the form.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace System.Web.Mvc {
    public class DynamicFormErrorInfo {
        internal DynamicFormErrorInfo(NameValueCollection form) {
            ErrorMessages = new List<string>();
            // Keys compare case-insensitively, so "Name" and "name" reach the same field entry.
            FieldErrors = new Dictionary<string, DynamicFormFieldErrorInfo>(StringComparer.OrdinalIgnoreCase);

            foreach (string key in form.AllKeys) {
                FieldErrors[key] = new DynamicFormFieldErrorInfo(key, form[key]);
            }
        }

        public IList<string> ErrorMessages {
            get;
            private set;
        }

        public IDictionary<string, DynamicFormFieldErrorInfo> FieldErrors {
            get;
            private set;
        }

        public DynamicFormFieldErrorInfo this[string fieldName] {
            get {
                return FieldErrors[fieldName];
            }
        }
    }
}
