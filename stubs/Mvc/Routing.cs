// Stand-in for the early MVC framework (no registry serves it): routes with [name] segments, the module
// that matches each request against them in order, and the handler that runs the controller's action.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.Compilation;
using System.Web.SessionState;

namespace System.Web.Mvc
{
	public static class RouteTable
	{
		public static readonly List<Route> Routes = new List<Route>();
	}

	public class RouteData
	{
		public Route Route { get; internal set; }
		public IDictionary<string, object> Values { get; internal set; }
	}

	public class Route
	{
		private static readonly Regex Parameter = new Regex(@"\[(\w+)\]");

		public string Url { get; set; }
		public object Defaults { get; set; }
		public Type RouteHandler { get; set; }

		internal static IDictionary<string, object> ToDictionary(object values)
		{
			Dictionary<string, object> result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			IDictionary<string, object> dictionary = values as IDictionary<string, object>;
			if (dictionary != null)
				foreach (KeyValuePair<string, object> pair in dictionary)
					result[pair.Key] = pair.Value;
			else if (values != null)
				foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(values))
					result[property.Name] = property.GetValue(values);
			return result;
		}

		/// <summary>Matches a path as sent (no leading slash); a missing trailing segment takes its default.</summary>
		internal RouteData Match(string path)
		{
			string[] parts = Url.Split('/'), given = path.Split('/');
			if (given.Length > parts.Length)
				return null;
			IDictionary<string, object> values = ToDictionary(Defaults);
			for (int i = 0; i < parts.Length; i++)
			{
				if (i >= given.Length)
				{
					Match whole = Parameter.Match(parts[i]);
					if (whole.Length != parts[i].Length || !values.ContainsKey(whole.Groups[1].Value))
						return null;
					continue;
				}
				string pattern = "^" + string.Concat(Regex.Split(parts[i], @"(\[\w+\])").Select(piece =>
					Parameter.IsMatch(piece) ? "(?<" + piece.Trim('[', ']') + ">.+?)" : Regex.Escape(piece))) + "$";
				Match match = Regex.Match(given[i], pattern, RegexOptions.IgnoreCase);
				if (!match.Success)
					return null;
				foreach (Match name in Parameter.Matches(parts[i]))
					values[name.Groups[1].Value] = match.Groups[name.Groups[1].Value].Value;
			}
			return new RouteData { Route = this, Values = values };
		}

		/// <summary>The URL for the values, or null when they do not fill this route: each segment needs all
		/// its parameters, but trailing segments whose parameters all have defaults may be left out, and a
		/// default that is no parameter must not be contradicted. Other values go into the query string.</summary>
		internal string Build(IDictionary<string, object> values)
		{
			IDictionary<string, object> defaults = ToDictionary(Defaults);
			HashSet<string> used = new HashSet<string>(Parameter.Matches(Url).Cast<Match>().Select(m => m.Groups[1].Value), StringComparer.OrdinalIgnoreCase);
			foreach (KeyValuePair<string, object> pair in defaults)
				if (!used.Contains(pair.Key) && values.ContainsKey(pair.Key)
					&& !string.Equals(Convert.ToString(pair.Value), Convert.ToString(values[pair.Key]), StringComparison.OrdinalIgnoreCase))
					return null;
			List<string> segments = new List<string>();
			bool leftOut = false;
			foreach (string part in Url.Split('/'))
			{
				int given = 0, missing = 0, undefaulted = 0;
				string segment = Parameter.Replace(part, m =>
				{
					object value;
					if (values.TryGetValue(m.Groups[1].Value, out value) && value != null)
					{
						given++;
						return Uri.EscapeDataString(Convert.ToString(value));
					}
					missing++;
					undefaulted += defaults.ContainsKey(m.Groups[1].Value) ? 0 : 1;
					return "";
				});
				if (undefaulted > 0 || (missing > 0 && given > 0))
					return null;
				if (missing == 0 && leftOut)
					return null;
				leftOut |= missing > 0;
				if (!leftOut)
					segments.Add(segment);
			}
			string query = string.Join("&", values.Where(p => p.Value != null && !used.Contains(p.Key) && !defaults.ContainsKey(p.Key))
				.Select(p => p.Key + "=" + Uri.EscapeDataString(Convert.ToString(p.Value))));
			return (HttpRuntime.AppDomainAppVirtualPath ?? "/").TrimEnd('/') + "/" + string.Join("/", segments) + (query.Length > 0 ? "?" + query : "");
		}
	}

	/// <summary>Registered in web.config: hands each request that a route matches to that route's handler.</summary>
	public class RoutingModule : IHttpModule
	{
		public void Init(HttpApplication application)
		{
			application.PostResolveRequestCache += delegate
			{
				HttpRequest request = application.Context.Request;
				string path = request.RawUrl.Split('?')[0].Substring(request.ApplicationPath.TrimEnd('/').Length).Trim('/');
				foreach (Route route in RouteTable.Routes)
				{
					RouteData routeData = route.Match(path);
					if (routeData == null)
						continue;
					MvcRouteHandler handler = (MvcRouteHandler)Activator.CreateInstance(route.RouteHandler);
					handler.RouteData = routeData;
					application.Context.RemapHandler(handler);
					return;
				}
			};
		}

		public void Dispose()
		{
		}
	}

	/// <summary>Finds {controller}Controller and runs the action that the route names.</summary>
	public class MvcRouteHandler : IHttpHandler, IRequiresSessionState
	{
		private static Type[] controllers;

		internal RouteData RouteData { get; set; }

		public bool IsReusable { get { return false; } }

		public void ProcessRequest(HttpContext context)
		{
			if (controllers == null)
				controllers = BuildManager.GetReferencedAssemblies().Cast<Assembly>().SelectMany(a =>
				{
					try { return a.GetExportedTypes(); }
					catch (Exception) { return new Type[0]; }
				}).Where(t => typeof(Controller).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
			string name = Convert.ToString(RouteData.Values["controller"]) + "Controller";
			Type type = controllers.FirstOrDefault(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
			if (type == null)
				throw new HttpException(404, "No controller " + name);
			((Controller)Activator.CreateInstance(type)).Execute(context, RouteData);
		}
	}
}
