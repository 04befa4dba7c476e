/*
 * Supplies login and logout actions backed by ASP.NET Membership and forms authentication.
 * Authenticate checks the posted credentials and sets a session-only cookie on success. Both a
 * successful login and a logout send the user to the application root, while failed checks return
 * to the Login action.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.Security;

namespace System.Web.Mvc {
	/// <summary>
	/// This controller provides an login/logout action for users.  It is designed to provide
	/// action URLs for a Dynamic Data Application.  It is not a requirement for the dynamic data web app
	/// however, and it can be swapped out for anything you want.
	/// </summary>
	public abstract class MembershipControllerBase : Controller {

		[ControllerAction]
		public void Index() {
			base.RedirectToAction("Login");
		}

		[ControllerAction]
		public void Login() {
			base.RenderView("Login");
		}

		[ControllerAction]
		public void Logout() {
			FormsAuthentication.SignOut();
			RedirectBackToPreviousPage();
		}

		[ControllerAction]
		public void Authenticate() {
			if(!Request.HttpMethod.Equals("post", StringComparison.OrdinalIgnoreCase)) {
				base.RedirectToAction("Login");
			}

			string userName = Request["Username"];
			// The credentials are read by the names "Username" and "password" from the merged
			// request collection. A login form has to post fields with these names.
			string password = Request["password"];

			if(Membership.ValidateUser(userName, password)) {
				// Passing false makes the cookie non-persistent, so the login ends when the
				// browser session ends.
				FormsAuthentication.SetAuthCookie(userName, false);
				RedirectBackToPreviousPage();
			} else {
				base.RedirectToAction("Login");
			}
		}

		// sends user to the application root
		private void RedirectBackToPreviousPage() {
			Response.Redirect("~");
		}

	}
}
