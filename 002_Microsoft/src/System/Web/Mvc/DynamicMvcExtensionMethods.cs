/*
 * Extension helpers shared by views and controllers: they get a table's query from a data context,
 * look up columns and per-field metadata attributes, keep one data context per web request, and
 * carry a status message and form error info across requests in TempData. GetDataContext stores
 * its context in HttpContext.Items, so every caller during one request gets the same instance. The
 * TempData pairs are meant to be used as set, then get: a value set while handling one request is
 * read by the matching getter on the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.DynamicData;
using System.Data.Linq;

namespace System.Web.Mvc
{
    /// <summary>
    /// DynamicData extension methods
    /// </summary>
    public static class DynamicMvcExtensionMethods
    {
        /// <summary>
        /// Get a queryable instance corresponding to this table in the given data context.
        /// </summary>
        public static IQueryable GetQuery(this DynamicMetaTable metaTable, DataContext dataContext)
        {
            // Reads, by reflection, the data context property that the metatable maps to this
            // table, so the returned query is bound to the given context.
            return (IQueryable)metaTable.DataContextProperty.GetValue(dataContext, null);
        }

        /// <summary>
        /// Tries to find a column, returning null instead of an exception if it's not found
        /// </summary>
        internal static DynamicMetaMember TryFindColumn(this DynamicMetaTable metaTable, string memberName)
        {
            DynamicMetaMember metaMember = null;
            // Any exception from FindColumn is swallowed and reported as null, not only the one
            // for a missing column.
            try
            {
                metaMember = metaTable.FindColumn(memberName);
            }
            catch
            {
            }
            return metaMember;
        }

        /// <summary>
        /// Gets the given attribute for a column, or null if it's not defined.
        /// </summary>
        public static BaseMetadataAttribute GetMetaDataAttribute(this DynamicMetaMember metaMember, Type attribType)
        {
            // TypeDescriptor is used so that attributes added by a registered type description
            // provider are seen too; they are read from the entity type, not the property, and
            // matched to the member by field name.
            AttributeCollection typeAttributes = TypeDescriptor.GetAttributes(metaMember.MetaTable.EntityType);

            foreach (Attribute attribute in typeAttributes)
            {
                // Subtypes match as well, so asking for ValidationAttribute can return a
                // RangeAttribute or a RequiredAttribute.
                if (!attribType.IsAssignableFrom(attribute.GetType()))
                    continue;

                BaseMetadataAttribute metaDataAttribute = (BaseMetadataAttribute)attribute;

                // Case is ignored, so a field name of "productname" matches member ProductName;
                // the first match wins.
                if (!metaDataAttribute.FieldName.Equals(metaMember.Name, StringComparison.OrdinalIgnoreCase))
                    continue;

                return metaDataAttribute;
            }
            return null;
        }

        /// <summary>
        /// Gets the data context for a web request (based on HttpContext).
        /// </summary>
        public static DataContext GetDataContext(this IHttpContext httpContext)
        {
            // The first call in a request creates and stores the context, and later calls in the
            // same request return the stored one.
            DataContext dataContext = httpContext.Items["__DataContext"] as DataContext;
            if (dataContext == null)
            {
                dataContext = (DataContext)System.Web.DynamicData.DynamicDatabase.TheDatabase.CreateDataContext();
                // Only the type of the first context is used; the context kept is a new instance
                // of that type, built with its parameterless constructor.
                dataContext = (DataContext)Activator.CreateInstance(dataContext.GetType());
                httpContext.Items["__DataContext"] = dataContext;
            }
            return dataContext;
        }

        /// <summary>
        /// Queries one row of the query, without knowing the type of the query.
        /// </summary>
        internal static object SingleUntyped(this IQueryable query)
        {
            System.Collections.IEnumerator e = query.GetEnumerator();
            // Takes the first row only: the result of MoveNext is not checked, and unlike Single
            // it does not look for a second row. The reader is closed before the row is returned.
            using (e as IDisposable)
            {
                e.MoveNext();
                return e.Current;
            }
        }

        #region TempData extensions
        private const string StatusMessageKey = "__DynamicStatusMessage";
        private const string FormErrorInfoKey = "__DynamicFormErrorInfo";

        /// <summary>
        /// Sets a message that will go into TempData (to indicate the status of the last action to perform).
        /// </summary>
        public static void SetStatusMessage(this TempDataDictionary tempDataDictionary, string statusMessage)
        {
            tempDataDictionary[StatusMessageKey] = statusMessage;
        }

        /// <summary>
        /// Retrieves a message that is in TempData (to indicate the status of the last action that completed).
        /// </summary>
        public static string GetStatusMessage(this TempDataDictionary tempDataDictionary)
        {
            object message;
            // A missing key returns null; a value of another type stored under this key would make
            // the cast throw.
            if (!tempDataDictionary.TryGetValue(StatusMessageKey, out message))
                return null;
            return (string)message;
        }

        /// <summary>
        /// Sets a formErrorInfo object that will go into TempData.
        /// </summary>
        public static void SetFormErrorInfo(this TempDataDictionary tempDataDictionary, DynamicFormErrorInfo formErrorInfo)
        {
            tempDataDictionary[FormErrorInfoKey] = formErrorInfo;
        }

        /// <summary>
        /// Retrieves a formErrorInfo object that is in TempData.
        /// </summary>
        public static DynamicFormErrorInfo GetFormErrorInfo(this TempDataDictionary tempDataDictionary)
        {
            object message;
            if (!tempDataDictionary.TryGetValue(FormErrorInfoKey, out message))
                return null;
            return (DynamicFormErrorInfo)message;
        }
        #endregion
    }
}
