// Stand-in for the early MVC framework (no registry serves it): controllers, their actions, view
// rendering through ASP.NET's own page compiler, redirects and TempData.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.SessionState;

namespace System.Web
{
	public interface IHttpContext
	{
		IDictionary Items { get; }
		HttpResponse Response { get; }
	}
}

namespace System.Web.Mvc
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ControllerActionAttribute : Attribute
	{
	}

	public abstract class Controller
	{
		public IHttpContext HttpContext { get; private set; }
		public RouteData RouteData { get; private set; }
		public IDictionary<string, object> ViewData { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		public TempDataDictionary TempData { get; private set; }
		public HttpRequest Request { get { return System.Web.HttpContext.Current.Request; } }
		public HttpResponse Response { get { return System.Web.HttpContext.Current.Response; } }

		private ViewContext ViewContext { get { return new ViewContext(HttpContext, RouteData, ViewData, TempData); } }

		internal void Execute(HttpContext context, RouteData routeData)
		{
			HttpContext = new ContextHandle(context);
			RouteData = routeData;
			TempData = new TempDataDictionary(context.Session);
			InvokeAction(Convert.ToString(routeData.Values["action"]));
		}

		/// <summary>Runs the [ControllerAction] method of that name; string parameters come from the route
		/// values, then the query string, then the form.</summary>
		protected void InvokeAction(string actionName)
		{
			MethodInfo action = GetType().GetMethods().FirstOrDefault(m =>
				m.IsDefined(typeof(ControllerActionAttribute), true) && m.Name.Equals(actionName, StringComparison.OrdinalIgnoreCase));
			if (action == null)
				throw new HttpException(404, "No action '" + actionName + "' in " + GetType().Name);
			object[] args = action.GetParameters().Select(p => (object)(
				(RouteData.Values.ContainsKey(p.Name) ? RouteData.Values[p.Name]?.ToString() : null)
				?? Request.QueryString[p.Name] ?? Request.Form[p.Name])).ToArray();
			try
			{
				action.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>Renders ~/Views/{controller}/{name}.aspx, else ~/Views/Shared/{name}.aspx.</summary>
		protected void RenderView(string viewName)
		{
			string controller = GetType().Name.Substring(0, GetType().Name.Length - "Controller".Length);
			string path = "~/Views/" + controller + "/" + viewName + ".aspx";
			if (!HostingEnvironment.VirtualPathProvider.FileExists(path))
				path = "~/Views/Shared/" + viewName + ".aspx";
			HttpContext.Items[typeof(ViewContext)] = ViewContext;
			IHttpHandler page = (IHttpHandler)BuildManager.CreateInstanceFromVirtualPath(path, typeof(IHttpHandler));
			page.ProcessRequest(System.Web.HttpContext.Current);
		}

		protected void RedirectToAction(string actionName)
		{
			RedirectToAction(new { action = actionName });
		}

		/// <summary>Ends the request with a redirect to the URL that the values build.</summary>
		protected void RedirectToAction(object values)
		{
			Response.Redirect(new UrlHelper(ViewContext).Action(values));
		}

		private sealed class ContextHandle : IHttpContext
		{
			private readonly HttpContext context;
			public ContextHandle(HttpContext context) { this.context = context; }
			public IDictionary Items { get { return context.Items; } }
			public HttpResponse Response { get { return context.Response; } }
		}
	}

	/// <summary>Values set while handling one request are there for the next request only; they are
	/// written to the Session when set, so a redirect that ends the request keeps them.</summary>
	public class TempDataDictionary : Dictionary<string, object>
	{
		private const string SessionKey = "__TempData";
		private readonly HttpSessionState session;
		private Dictionary<string, object> next;

		internal TempDataDictionary(HttpSessionState session) : base(StringComparer.OrdinalIgnoreCase)
		{
			this.session = session;
			Dictionary<string, object> previous = session[SessionKey] as Dictionary<string, object>;
			session.Remove(SessionKey);
			if (previous != null)
				foreach (KeyValuePair<string, object> pair in previous)
					base[pair.Key] = pair.Value;
		}

		public new object this[string key]
		{
			get { return base[key]; }
			set
			{
				base[key] = value;
				if (next == null)
					session[SessionKey] = next = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				next[key] = value;
			}
		}
	}
}
