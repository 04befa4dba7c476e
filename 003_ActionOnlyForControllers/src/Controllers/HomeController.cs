/*
 * Serves the Home pages and lets About end in a redirect chosen by route values. About writes text
 * straight to the response, then renders its view only when CheckAO returns false. CheckAO takes
 * the target from aop, or from the URL-encoded referrer path when aop is null, then decodes it. It
 * redirects only if ao is neither empty nor "0" and IsLocalPath accepts the target.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ActionOnlyForControllers.Controllers
{
    public class HomeController : Controller
    {
        [ControllerAction]
        public void Index()
        {
            RenderView("Index");
        }

        [ControllerAction]
        public void About()
        {
            System.Web.HttpContext.Current.Response.Write("我在Controller中输出了一串字符");
            // A true result means Response.Redirect has already ended the request, so rendering is
            // skipped.
            if (!ActionOnlyForControllers.CheckAO(RouteData))
                RenderView("About");
        }

        [ControllerAction]
        public void About_WithoutRV()
        {
            System.Web.HttpContext.Current.Response.Write("我在Controller中输出了一串字符,但是不执行RenderView/RedirectToAction");
        }
    }

    public class ActionOnlyForControllers
    {
        public static bool CheckAO(RouteData rd)
        {
            bool _aoFlag = rd.Values.ContainsKey("ao") && rd.Values.ContainsKey("aop");
            if(!_aoFlag)
            {
                return false;
            }

            // A null aop falls back to the referrer, which is encoded here so that the decode on
            // the next line restores it.
            object aop = rd.Values["aop"] ?? (HttpContext.Current.Request.UrlReferrer != null ? HttpContext.Current.Server.UrlEncode(HttpContext.Current.Request.UrlReferrer.PathAndQuery) : null);
            string _aop = !string.IsNullOrEmpty((rd.Values["ao"].ToString())) && rd.Values["ao"].ToString() != "0" && aop != null ? HttpContext.Current.Server.UrlDecode(aop.ToString()) : null;
            _aoFlag = string.IsNullOrEmpty(_aop) || !IsLocalPath(_aop);
            if (!_aoFlag)
            {
                HttpContext.Current.Response.Redirect(_aop, true);
                return true;
            }
            return false;
        }

        private static bool IsLocalPath(string url)
        {
            // Example: "/Home.mvc/About" passes, while "//host" and "/\host" fail because browsers
            // read them as another host.
            if (!url.StartsWith("/") || (url.Length > 1 && (url[1] == '/' || url[1] == '\\')))
                return false;
            foreach (char c in url)
            {
                if (char.IsControl(c))
                    return false;
            }
            return true;
        }
    }
}
