/*
 * HtmlHelper extension methods that return raw HTML strings for textarea, text, hidden and
 * password inputs. The short overloads fill in defaults and delegate to one full overload per
 * element. The defaults are 12 rows by 58 columns for a textarea and size 20 for text and password
 * inputs, and a maxlength of 0 means the attribute is left out. Extra attributes come from an
 * object through HtmlExtensionUtility.ToAttributeList. Values are encoded before they are placed
 * in the markup.
 */
using System.Web.UI;

namespace System.Web.Mvc {

	public static class TextInputExtensions {

		public static string TextArea(this HtmlHelper helper, string htmlName, object value)
        {

			return TextArea(helper,htmlName,value,12,58,0, null);
        }

        public static string TextArea(this HtmlHelper helper, string htmlName, object value, int maxlength)
        {

            return TextArea(helper, htmlName, value, 12, 58, maxlength, null);
        }

        public static string TextArea(this HtmlHelper helper, string htmlName, object value, object htmlAttributes)
        {

            return TextArea(helper, htmlName, value, 12, 58, 0, htmlAttributes);
        }

        public static string TextArea(this HtmlHelper helper, string htmlName, object value, int maxlength, object htmlAttributes)
        {

            return TextArea(helper, htmlName, value, 12, 58, maxlength, htmlAttributes);
        }


        public static string TextArea(this HtmlHelper helper, string htmlName, object value, int rows, int cols)
        {

            return TextArea(helper, htmlName, value, rows, cols, 0, null);
        }

        /// <summary>
        /// Note the argument order: here maxlength comes before rows and cols, while in the full
        /// overload it comes after them. Two ints mean rows and cols; three ints mean maxlength,
        /// rows, cols.
        /// </summary>
        public static string TextArea(this HtmlHelper helper, string htmlName, object value, int maxlength, int rows, int cols)
        {

            return TextArea(helper, htmlName, value, rows, cols, maxlength,  null);
        }

        public static string TextArea(this HtmlHelper helper, string htmlName, object value, int rows, int cols, int maxlength, object htmlAttributes)
        {

            string textArea = "<textarea id=\"{0}\" name=\"{0}\" rows=\"{1}\" cols=\"{2}\" {3}>{4}</textarea>";

            string extraAttrs = String.Empty;

            if (htmlAttributes != null)
                extraAttrs = HtmlExtensionUtility.ToAttributeList(htmlAttributes);

            // The maxlength attribute is written only for positive values, so 0 or a negative
            // number leaves it out.
            if (maxlength > 0)
            {
                extraAttrs += "maxlength=\"" + maxlength.ToString() + "\"";
            }


            // The value is trimmed and then encoded as element content, so " a<b " becomes
            // "a&lt;b". A null value throws at ToString.
            return String.Format(textArea, htmlName, rows.ToString(), cols.ToString(), extraAttrs, HttpUtility.HtmlEncode(value.ToString().Trim()));

		}

		public static string Hidden(this HtmlHelper helper, string htmlName, object value) {
            // The template has no type attribute, so type="hidden" arrives through the extra
            // attributes. The default size of 20 is still written.
            return TextBox(helper, htmlName, value.ToString(), 20, 0, new { type = "hidden" });
		}

        public static string TextBox(this HtmlHelper helper, string htmlName, object value, object htmlAttributes)
        {

            return TextBox(helper,htmlName,value,20,0,htmlAttributes);

        }

		public static string TextBox(this HtmlHelper helper, string htmlName)
        {

			return TextBox(helper,htmlName,"",20,0,null);
        }


		public static string TextBox(this HtmlHelper helper, string htmlName, object value)
        {

			return TextBox(helper,htmlName,value,20,0,null);
        }


		public static string TextBox(this HtmlHelper helper, string htmlName, int size)
        {

			return TextBox(helper,htmlName,"",size,0,null);
        }

		public static string TextBox(this HtmlHelper helper, string htmlName, int size, int maxlength)
        {

			return TextBox(helper, htmlName, "", size, maxlength, null);
        }

		public static string TextBox(this HtmlHelper helper, string htmlName, object value, int size)
        {

			return TextBox(helper, htmlName, value, size, 0, null);
        }

		public static string TextBox(this HtmlHelper helper, string htmlName, object value, int size, int maxlength)
        {

			return TextBox(helper, htmlName, value, size, maxlength, null);
        }

		public static string TextBox(this HtmlHelper helper, string htmlName, object value, int size, int maxlength,  object htmlAttributes)
        {

			// No type attribute is written, so the input is treated as a text box unless
			// htmlAttributes supplies a type.
			string input = "<input id=\"{0}\" name=\"{0}\" size=\"{1}\" {2} value=\"{3}\">";
			string extraAttrs = String.Empty;

			if (htmlAttributes != null)
				extraAttrs = HtmlExtensionUtility.ToAttributeList(htmlAttributes);

			if(maxlength > 0) {
				extraAttrs += "maxlength=\"" + maxlength.ToString() + "\"";
			}

			// The value is encoded for a quoted attribute, so a double quote becomes &quot; and
			// cannot end the value early. Unlike TextArea, the value is not trimmed.
			return String.Format(input, htmlName, size.ToString(), extraAttrs, HttpUtility.HtmlAttributeEncode(value.ToString()));

		}

		public static string Password(this HtmlHelper helper, string htmlName, object value)
        {

			// In these overloads the size comes before the value, the reverse of the TextBox
			// order.
			return Password(helper,htmlName,20, value, null);
        }

		public static string Password(this HtmlHelper helper, string htmlName, int size, object value)
        {

			return Password(helper, htmlName, size, value, null);
        }


		public static string Password(this HtmlHelper helper, string htmlName)
        {

            return Password(helper, htmlName, 20, "", null);
        }

		public static string Password(this HtmlHelper helper, string htmlName, int size)
        {

			return Password(helper, htmlName, size, "", null);
        }

		public static string Password(this HtmlHelper helper, string htmlName, int size, object value, object htmlAttributes)
        {

			// The size is written without quotes. Any value passed is sent back to the browser in
			// the page source, encoded the same way as a text box value.
			string input = "<input type=password id=\"{0}\" name=\"{0}\" size={1} {2} value=\"{3}\"/>";
			string extraAttrs = String.Empty;

			if (htmlAttributes != null)
				extraAttrs = HtmlExtensionUtility.ToAttributeList(htmlAttributes);
	

			return String.Format(input, htmlName, size.ToString(), extraAttrs, HttpUtility.HtmlAttributeEncode(value.ToString()));

		}

	}
}
