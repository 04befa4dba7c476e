/*
 * Registers the MVC routes once at application start. They are tried in the order added, so the ao
 * form comes before the plain one.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ActionOnlyForControllers
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // Example: /Home.mvc/1.html/About gives controller Home, ao "1", action About, id "0"
            // and a null aop, which CheckAO replaces with the referrer.
            RouteTable.Routes.Add(new Route()
            {
                Url = "[controller].mvc/[ao].html/[action]/[id]/[aop]",
                Defaults = new
                {
                    action = "Index",
                    ao = (string)null,
                    id = "0",
                    // When the URL leaves aop out, CheckAO takes the referrer of that request.
                    aop = (string)null
                },
                RouteHandler = typeof(MvcRouteHandler)
            });

            // Values from this route carry no ao or aop key, so CheckAO returns false and About
            // renders normally.
            RouteTable.Routes.Add(new Route()
            {
                Url = "[controller].mvc/[action]/[id]",
                Defaults = new
                {
                    action = "Index",
                    id = (string)null
                },
                RouteHandler = typeof(MvcRouteHandler)
            });

            // Default.aspx has no controller segment, so both controller and action come from the
            // defaults.
            RouteTable.Routes.Add(new Route()
            {
                Url = "Default.aspx",
                Defaults = new
                {
                    controller = "Home",
                    action = "Index",
                    id = (string)null
                },
                RouteHandler = typeof(MvcRouteHandler)
            });
        }
    }
}
