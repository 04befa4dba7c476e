using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace System.Web.Mvc
{
    internal static class HtmlExtensionUtility
    {
        /// <summary>
        /// name="value" for each property of the object, each followed by a space; values are encoded
        /// for a quoted attribute.
        /// </summary>
        public static string ToAttributeList(object htmlAttributes)
        {
            StringBuilder list = new StringBuilder();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(htmlAttributes))
                list.AppendFormat("{0}=\"{1}\" ", property.Name, HttpUtility.HtmlAttributeEncode(Convert.ToString(property.GetValue(htmlAttributes))));
            return list.ToString();
        }

        /// <summary>
        /// The property of that name, without regard to case, or null.
        /// </summary>
        public static PropertyInfo FindProp(string name, PropertyInfo[] properties)
        {
            return properties.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
