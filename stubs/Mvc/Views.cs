// Stand-in for the early MVC framework (no registry serves it): what views, masters, user controls and
// their helpers see of the request being rendered.
using System.Collections.Generic;
using System.Web.UI;

namespace System.Web.Mvc
{
	public class ViewContext
	{
		public ViewContext(IHttpContext httpContext, RouteData routeData, IDictionary<string, object> viewData, TempDataDictionary tempData)
		{
			HttpContext = httpContext;
			RouteData = routeData;
			ViewData = viewData;
			TempData = tempData;
		}

		public IHttpContext HttpContext { get; private set; }
		public RouteData RouteData { get; private set; }
		public IDictionary<string, object> ViewData { get; private set; }
		public TempDataDictionary TempData { get; private set; }

		/// <summary>The context of the view that the controller renders in this request.</summary>
		internal static ViewContext Current
		{
			get { return (ViewContext)System.Web.HttpContext.Current.Items[typeof(ViewContext)]; }
		}
	}

	public class ViewPage : Page
	{
		public ViewContext ViewContext { get { return ViewContext.Current; } }
		public IDictionary<string, object> ViewData { get { return ViewContext.ViewData; } }
		public UrlHelper Url { get { return new UrlHelper(ViewContext); } }
		public HtmlHelper Html { get { return new HtmlHelper(ViewContext); } }
	}

	public class ViewMasterPage : MasterPage
	{
	}

	public class ViewUserControl : UserControl
	{
		public UrlHelper Url { get { return new UrlHelper(ViewContext.Current); } }
	}

	public class HtmlHelper
	{
		public HtmlHelper(ViewContext viewContext)
		{
			ViewContext = viewContext;
		}

		public ViewContext ViewContext { get; private set; }
	}

	public class UrlHelper
	{
		private readonly ViewContext viewContext;

		public UrlHelper(ViewContext viewContext)
		{
			this.viewContext = viewContext;
		}

		public string Action(string actionName, string controllerName)
		{
			return Action(new { action = actionName, controller = controllerName });
		}

		/// <summary>Builds the URL of the first route that the values fill; the controller defaults to the
		/// current one.</summary>
		public string Action(object values)
		{
			IDictionary<string, object> all = Route.ToDictionary(values);
			if (!all.ContainsKey("controller"))
				all["controller"] = viewContext.RouteData.Values["controller"];
			foreach (Route route in RouteTable.Routes)
			{
				string url = route.Build(all);
				if (url != null)
					return url;
			}
			throw new InvalidOperationException("No route is filled by the values given");
		}
	}
}
