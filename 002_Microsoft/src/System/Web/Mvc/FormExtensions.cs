/*
 * HtmlHelper extensions that write a form's opening tag straight to the response and return an
 * object whose Dispose writes the closing tag, so a view can wrap the form body in a using block.
 * The typed overloads build the action URL from a controller method expression through
 * LinkExtensions.BuildUrlFromExpression and return MvcForm<T>. The string overloads build it from
 * controller and action names plus an optional query string and return SimpleForm. Shorter
 * overloads fill in post, an empty query string and no attributes.
 */
using System;

// act like its the same namespace as regular HtmlHelper extensions
// since we are providing more overloads

namespace System.Web.Mvc
{

    public static class FormExtensions
    {


        /// <summary>
        /// Member names are lowercase because Enum.GetName puts them into the tag verbatim, giving
        /// method=post or method=get.
        /// </summary>
        public enum FormMethod
        {
            post,
            get
        }

        public static MvcForm<T> Form<T>(this HtmlHelper helper, System.Linq.Expressions.Expression<Action<T>> postAction) where T : Controller
        {
            return Form<T>(helper, postAction, FormMethod.post, null);
        }

        public static MvcForm<T> Form<T>(this HtmlHelper helper, System.Linq.Expressions.Expression<Action<T>> postAction, FormMethod method) where T : Controller
        {
            return Form<T>(helper, postAction, method, null);
        }

        /// <summary>
        /// The start tag is written before the form is returned, so the caller only has to dispose
        /// it.
        /// </summary>
        public static MvcForm<T> Form<T>(this HtmlHelper helper, System.Linq.Expressions.Expression<Action<T>> postAction, FormMethod method, object htmlAttributes) where T : Controller
        {

            var form = new MvcForm<T>(helper, helper.ViewContext.HttpContext, postAction, method, htmlAttributes);
            form.WriteStartTag();

            return form;
        }

        #region Unrouted Form methods

        /// <summary>
        /// Builds a form tag explicitly using a string
        /// </summary>
        public static SimpleForm Form(this HtmlHelper helper, string actionName, string controllerName)
        {
            return Form(helper, actionName, controllerName, "", FormMethod.post, null);
        }
        /// <summary>
        /// Builds a form tag explicitly using a string and a FormMethod
        /// </summary>
        public static SimpleForm Form(this HtmlHelper helper, string actionName, string controllerName, FormMethod method)
        {
            return Form(helper, actionName, controllerName, "", method, null);
        }

        /// <summary>
        /// Builds a form tag explicitly using a string and html attributes
        /// </summary>
        public static SimpleForm Form(this HtmlHelper helper, string actionName, string controllerName, object htmlAttributes)
        {
            return Form(helper, actionName, controllerName, "", FormMethod.post, htmlAttributes);
        }

        public static SimpleForm Form(this HtmlHelper helper, string actionName, string controllerName, FormMethod method, object htmlAttributes)
        {
            return Form(helper, actionName, controllerName, "", method, htmlAttributes);
        }

        /// <summary>
        /// Builds a form tag explicitly using a string
        /// </summary>
        public static SimpleForm Form(this HtmlHelper helper, string actionName, string controllerName, string queryString, FormMethod method, object htmlAttributes)
        {

            // A query string such as id=5 becomes ?id=5, while an empty one, or one already
            // starting with ?, is left as it is.
            if (!String.IsNullOrEmpty(queryString) && !queryString.StartsWith("?"))
                queryString = "?" + queryString;

            UrlHelper url = new UrlHelper(helper.ViewContext);
            

            // A trailing Controller suffix is dropped, so ProductsController (18 characters)
            // becomes Products (the first 8); the match is case-sensitive.
            if (controllerName.EndsWith("Controller")) controllerName = controllerName.Substring(0, controllerName.Length - "Controller".Length);
            var formAction = LinkExtensions.BuildUrl(helper, controllerName, actionName, queryString);

            var form = new SimpleForm(helper.ViewContext.HttpContext, formAction, method, htmlAttributes);
            form.WriteStartTag();

            return form;
        }

        public class SimpleForm : IDisposable
        {
            protected System.Web.IHttpContext _context;
            bool wroteStartTag = false;
            bool wroteEndTag = false;
            /// <summary>
            /// The method value is unquoted, and the attribute list always follows a space, so with
            /// no attributes the tag ends in "method=post &gt;".
            /// </summary>
            string formFormat = "<form action=\"{0}\" method={1} {2}>";

            protected FormMethod _formMethod = FormMethod.post;
            protected object _htmlAttributes = null;
            protected string _formAction = string.Empty;

            protected SimpleForm() { }

            public SimpleForm(System.Web.IHttpContext context, string formAction, FormMethod method, object htmlAttributes)
            {
                _htmlAttributes = htmlAttributes;
                _formMethod = method;
                _context = context;
                _formAction = formAction;
            }

            internal virtual string BuildFormOpenTag()
            {
                string strAttributes = string.Empty;
                string strTag = string.Empty;
                string strMethod = Enum.GetName(typeof(FormMethod), _formMethod);

                // Attributes come from HtmlExtensionUtility.ToAttributeList only when an object
                // was given; otherwise the third placeholder stays empty.
                if (_htmlAttributes != null)
                    strAttributes = HtmlExtensionUtility.ToAttributeList(_htmlAttributes);

                strTag = string.Format(formFormat, _formAction, strMethod, strAttributes);

                return strTag;
            }

            /// <summary>
            /// The two flags make WriteStartTag and WriteEndTag idempotent, so the opening tag
            /// written by Form plus an extra explicit call, or an explicit WriteEndTag followed by
            /// Dispose, each produce only one tag.
            /// </summary>
            public void WriteStartTag()
            {
                if (!wroteStartTag)
                {
                    string formTag = BuildFormOpenTag();
                    _context.Response.Write(formTag);
                    wroteStartTag = true;
                }
            }

            public void WriteEndTag()
            {
                if (!wroteEndTag)
                {
                    _context.Response.Write("</form>");
                    wroteEndTag = true;
                }
            }
            /// <summary>
            /// Disposing closes the form, which is what lets a using block in a view emit
            /// &lt;/form&gt; at its end.
            /// </summary>
            public void Dispose()
            {
                WriteEndTag();
            }
        }

        #endregion


        /// <summary>
        /// Fills the protected fields directly through the base's protected parameterless
        /// constructor instead of the base's public one.
        /// </summary>
        public class MvcForm<T> : SimpleForm where T : Controller
        {

            public MvcForm(HtmlHelper helper, System.Web.IHttpContext context, System.Linq.Expressions.Expression<Action<T>> postAction, FormMethod method, object htmlAttributes)
            {
                _context = context;
                _formMethod = method;
                _htmlAttributes = htmlAttributes;

                // build the url of the form. pass the method invoked by the expression to the router, 
                // which will perform the correct route lookup and return the appropriate URL
                this._formAction = LinkExtensions.BuildUrlFromExpression(helper, postAction);
            }

            private MvcForm(System.Web.IHttpContext context, string formAction, FormMethod method, object htmlAttributes) { }
        }
    }
}
