using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Web.Mvc
{
    public static class LinkExtensions
    {
        /// <summary>
        /// The URL of a controller's action, followed by the query string as it is given ("?a=1" or "").
        /// </summary>
        public static string BuildUrl(this HtmlHelper helper, string controller, string action, string queryString)
        {
            return new UrlHelper(helper.ViewContext).Action(action, controller) + queryString;
        }

        /// <summary>
        /// The URL of the action that the expression calls, for example c => c.Show("5"); the arguments
        /// become route values named after the action's parameters.
        /// </summary>
        public static string BuildUrlFromExpression<T>(this HtmlHelper helper, Expression<Action<T>> action) where T : Controller
        {
            MethodCallExpression call = action.Body as MethodCallExpression;
            if (call == null)
                throw new ArgumentException("The expression must call an action", "action");

            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            values["controller"] = typeof(T).Name.Substring(0, typeof(T).Name.Length - "Controller".Length);
            values["action"] = call.Method.Name;
            ParameterInfo[] parameters = call.Method.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
                values[parameters[i].Name] = Expression.Lambda(call.Arguments[i]).Compile().DynamicInvoke();

            return new UrlHelper(helper.ViewContext).Action(values);
        }
    }
}
